/*
 * Provides a self-test tab that runs one of three modes: burn-in, long-term log (LTL) or spectrum.
 * It sends run, status and read requests to listeners through the Request event and plots what
 * comes back on the CPlot surface. onModeChanged records the mode in m_request, and paint uses it
 * to pick a painter. Each painter writes the data bounds into the display controls, then calls
 * draw_grid to turn those controls into ScaleInfoX/ScaleInfoY before drawing lines. Result
 * callbacks check InvokeRequired, re-enter on the UI thread when needed, update controls and
 * invalidate. Binary files can also be dropped or chosen from the context menu, and they are
 * parsed according to the current mode.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Linq;

/**
 * panel1 Selftest
 *		panel2 modes
 *			modeBurnIn RadioButton
 *			modeLTL RadioButton
 *			modeSpectrum RadioButton
 *		panel3 burnInRun
 *			delay CheckBox
 *			halt CheckBox
 *			patternAll RadioButton
 *			patternSeq RadioButton
 *			durationCount NumericUpDown
 *			errorsCount NumericUpDown
 *			startButton Button
 *			stopButton Button
 *		panel4 spectrumRun
 *			startFreq NumericUpDown
 *			stopFreq NumericUpDown
 *			samples NumericUpDown
 *			FFT NumericUpDown
 *			widebandCheckBox
 *			bandGroup GroupBox
 *				satReceiverR1RadioButton RadioButton
 *				satReceiverR2RadioButton
 *				satReceiverR3RadioButton
 *				satReceiverR4RadioButton
 *				verticalRadioButton
 *				horizontalRadioButton
 *				lowRadioButton
 *				highRadioButton
 *		panel5 burnInStatus
 *			setCheckBox CheckBox
 *			completedCheckBox CheckBox
 *			failedCheckBox CheckBox
 *			rebootLabel Label
 *			samplesLabel Label
	*		panel6 ltlStatus
 *			hoursLabel Label
 *			rebootLabel Label
 *			TminLabel Label
 *			TmaxLabel Label
 *		panel7 Display
 *			panel Xscale
 *				xAxisCheckBox CheckBox
 *				xAutoScaleCheckBox CheckBox
 *				xOriginCount NumericUpDown
 *				xGraduationCount NumericUpDown
 *				xStepCount NumericUpDown
 *				xMinCount NumericUpDown
 *				xMaxCount NumericUpDown
 *			panel Yscale
 *				yAxisCheckBox CheckBox
 *				yAutoScaleCheckBox CheckBox
 *				yOriginCount NumericUpDown
 *				yGraduationCount NumericUpDown
 *				yStepCount NumericUpDown
 *				yMinCount NumericUpDown
 *				yMaxCount NumericUpDown
 *
 *		read Button
 *		readAgain Button
 */

public partial class CTabDevSelftest : CPlot
{
	/// <summary>
	/// Mode of the tab. It stays NONE until a mode radio button is checked; while NONE, paint only
	/// clears the background and the context menu load does nothing.
	/// </summary>
	private enum REQUEST { NONE, BURN_IN, LTL, SPECTRUM };
	
	/// <summary>
	/// Holds references to the designer's controls, grouped by panel as in the layout above. Every
	/// handler in this class reaches the controls through m_data.
	/// </summary>
	public class Data
	{	// design
		public Panel			panel;				// tab panel

		// plot drawing area
		public Panel			plot;

		// Panel2
		public RadioButton		modeBurnIn;			// mode BURN_IN
		public RadioButton		modeLTL;			// mode LTL
		public RadioButton		modeSpectrum;		// mode SPECTRM

		// Panel3
		public class BurnInRun
		{
			public Panel		panel;				// container
			public CheckBox		delay;
			public CheckBox		halt;
			public RadioButton	pattern_all;		// shifting zero
			public RadioButton	pattern_seq;
			public NumericUpDown	duration;
			public NumericUpDown	errors;
			public Button			start;
			public Button			stop;
		};
		public BurnInRun 	burnInRun = new BurnInRun();

		// Panel4
		public class SpectrumRun
		{
			public Panel			panel;
			public NumericUpDown	freq_start;
			public NumericUpDown	freq_stop;
			public NumericUpDown	samples;
			public NumericUpDown	FFT;
			public CheckBox			wideband;			// check if wideband mode
			public GroupBox			band;				// group for LowNyq and HighNyq
			public RadioButton		sat_A;
			public RadioButton		sat_B;
			public RadioButton		sat_C;
			public RadioButton		sat_D;
			public RadioButton		vertical;
			public RadioButton		horizontal;
			public RadioButton		low;
			public RadioButton		high;
			public			Button	start;

			/// <summary>
			/// Snapshot of the three spectrum inputs. One copy is kept per mode, so toggling
			/// wideband restores what that mode last showed.
			/// </summary>
			public struct SpectrumParams
			{
				public decimal startFreq;
				public decimal stopFreq;
				public decimal samples;
			};
			/// <summary>
			/// Filled each time wideband is switched on; until then it holds the struct's zero
			/// defaults.
			/// </summary>
			public SpectrumParams	quatroParams;
			public SpectrumParams	widebandParams;

			/// <summary>
			/// Swaps the start, stop and samples fields between the quattro and wideband sets. With
			/// showWideband true, the current fields are saved as quattro and the wideband set is
			/// shown. With it false, the current fields are saved as wideband and the last saved
			/// quattro set is shown. Only the three fields change; FFT and the band radio buttons
			/// are left as they are.
			/// </summary>
			public void updateParams(bool showWideband)
			{
				int wideNone		= 0;
				int wideSamples		= 2048;
				int wideStartFreq	= 300;
				int wideStopFreq	= 2348;

				if(showWideband)
				{		// shown wideband, save quattro params and show widband
					// save quattro params
					quatroParams.startFreq	= freq_start.Value;
					quatroParams.stopFreq	= freq_stop.Value;
					quatroParams.samples	= samples.Value;

					// get wideband params
					if(widebandParams.samples == wideNone)
					{		// should initialize
						widebandParams.samples		= wideSamples;
						widebandParams.startFreq	= wideStartFreq;
						widebandParams.stopFreq		= wideStopFreq;
					}

					// display widebnad params
					freq_start.Value	= widebandParams.startFreq;
					freq_stop.Value		= widebandParams.stopFreq;
					samples.Value		= widebandParams.samples;
				}
				else
				{		// switch from wideband to quattro, save wideband and show quattro
					// save wideband params
					widebandParams.startFreq	= freq_start.Value;
					widebandParams.stopFreq		= freq_stop.Value;
					widebandParams.samples		= samples.Value;

					// show quattro params
					freq_start.Value	= quatroParams.startFreq;
					freq_stop.Value		= quatroParams.stopFreq;
					samples.Value		= quatroParams.samples;
				}
			}
		};
		public SpectrumRun	spectrumRun = new SpectrumRun();

		// Panel5
		public class BurnInStatus
		{
			public Panel		panel;
			public CheckBox		set;
			public CheckBox		completed;
			public CheckBox		failed;
			public Label		reboot;
			public Label		samples;
			public Button		update;
		};
		public BurnInStatus	burnInStatus = new BurnInStatus();

		// Panel6
		public class LTLStatus
		{
			public Panel		panel;
			public Label		hours;
			public Label		reboot;
			public Label		Tmin;
			public Label		Tmax;
			public Button		update;
		};
		public LTLStatus	ltlStatus = new LTLStatus();

		// panel7;
		public class Display
		{
			public Panel		panel;
			public class Scale
			{
				public CheckBox				axis;		// show with axis
				public CheckBox				autoscale;	// apply autoscaling
				public NumericUpDown		origin;		// origin if shown
				public NumericUpDown		graduation;	// graduation for the scale
				public NumericUpDown		step;		// step to skip pixels for intance
				public NumericUpDown		min;		// minimal value shown
				public NumericUpDown		max;		// maximal value shown

				/// <summary>
				/// Copies an autoscaled ScaleInfo back into the manual controls, with origin
				/// receiving scale.min. The min and max controls are not touched, because draw_grid
				/// reads them as the data bounds for autoscaling.
				/// </summary>
				public void set(ScaleInfo scale)
				{
					NumericTools.setValue(origin, scale.min);
					NumericTools.setValue(graduation, scale.graduation);
					NumericTools.setValue(step, scale.step);
				}

			};
			public Scale		Xscale = new Scale();
			public Scale		Yscale = new Scale();
		};
		public Display			display	= new Display();

		// read button
		public Button			read;
		public Button			readAgain;
	};
	private Data			m_data;			// desing, dialogs and panels
	private REQUEST			m_request;		// request to seflest

	/// <summary>
	/// Last probe the device answered. It is set only by onDeviceProbed, and the spectrum read uses
	/// its Os, or OS.UNKNOWN while it is null.
	/// </summary>
	private CVersion.Probe		m_probe;
	private CBurnIn				m_burnIn;		// burn in to be displayed
	/// <summary>
	/// Logs loaded so far. It is null when none are loaded, and it is re-sorted with CLtlComparer
	/// after every append.
	/// </summary>
	private CLongTermLog[]		m_ltl;			// lingee term log to display
	private CSpectrum			m_spectrum;		// spectrum sample to be shown

	/// <summary>
	/// This object and m_ltlStatus are sent as request payloads, and onAnswer matches the answering
	/// sender against them by reference.
	/// </summary>
	private CNvramBurnInStatus	m_burnInStatus;
	private CNvramLtlStatus		m_ltlStatus;

	/// <summary>
	/// Capture settings. FFT and samples are written when those inputs change; position, wideband,
	/// polarization, band and frequencies are written on spectrum start.
	/// </summary>
	private CSpectrumAcquisitionRun	m_capture;

	#region Request management
	/// <summary>
	/// Raised with either a single CRequest or a CRequestList. Each raise first checks that there
	/// is a subscriber.
	/// </summary>
	public event RequestEventHandler Request;
	#endregion

	public void onTabVisibleChanged(bool visible)
	{
		m_data.panel.Visible	= visible;
	}

	#region implements scaling
	/// <summary>
	/// Halves (step &lt; 0) or doubles (step &gt; 0) the X step and returns the new zoom index;
	/// when a limit would be crossed, it returns the index unchanged. Example: a step of 4 zoomed
	/// out gives 2 and index-1. A step of 1 zoomed out gives 0, which is below 1, so nothing
	/// changes. A doubled step above ScaleInfoX.max is refused. A step of 0 writes back the same
	/// value and returns the same index.
	/// </summary>
	protected override int zoom(int index, int step)
	{
		// Autoscale is switched off first. Otherwise draw_grid would recompute ScaleInfoX on the
		// next paint and discard the zoomed step.
		m_data.display.Xscale.autoscale.Checked	= false;

		int s = decimal.ToInt32(m_data.display.Xscale.step.Value);
		if(step < 0)
		{
			s /= 2;
			if(s < 1)
			{
				return index;
			}
		}
		else if(step > 0)
		{
			s <<= 1;
			if(s > ScaleInfoX.max)
			{
				return index;
			}
		}

		ScaleInfoX.step			= s;
		NumericTools.setValue(m_data.display.Xscale.step, s);

		return index+step;
	}
	#endregion

	protected override void paint(Graphics g, RectangleF area)
	{
		// first background
		Color color = Color.White;
		g.Clear(color);

		// REQUEST.NONE matches no case, so only the white background is drawn.
		switch(m_request)
		{
			case REQUEST.BURN_IN:
				paint_burnIn(g, area);
				break;
			case REQUEST.LTL:
				paint_longTermLog(g, area);
				break;
			case REQUEST.SPECTRUM:
				paint_spectrum(g, area);
				break;
		}
	}

	/// <summary>
	/// Resets the scale controls for a mode with no data. Minimum and Maximum are set before Value
	/// so each Value lands inside its range. X controls span 0..int.MaxValue, and the Y min and max
	/// controls are bounded to -255..255. Both min values become 0 and both max values become 1, so
	/// autoscale sees a 0..1 range on each axis.
	/// </summary>
	private void init_display()
	{
		int max	= int.MaxValue;
		int min	= 0;
		int step = 1;

		int minY = -255;
		int maxY	= 255;

		m_data.display.Xscale.origin.Minimum		= min;
		m_data.display.Xscale.origin.Maximum		= max;
		m_data.display.Xscale.origin.Value		= min;

		m_data.display.Xscale.graduation.Minimum	= step;
		m_data.display.Xscale.graduation.Maximum	= max;
		m_data.display.Xscale.graduation.Value	= step;

		m_data.display.Xscale.step.Minimum		= step;
		m_data.display.Xscale.step.Maximum		= max;
		m_data.display.Xscale.step.Value		= step;

		m_data.display.Xscale.min.Minimum		= min;
		m_data.display.Xscale.min.Maximum		= max;
		m_data.display.Xscale.min.Value		= min;

		m_data.display.Xscale.max.Minimum		= min;
		m_data.display.Xscale.max.Maximum		= max;
		m_data.display.Xscale.max.Value		= step;

		m_data.display.Yscale.origin.Minimum		= minY;
		m_data.display.Yscale.origin.Maximum		= max;
		m_data.display.Yscale.origin.Value		= min;

		m_data.display.Yscale.graduation.Minimum	= step;
		m_data.display.Yscale.graduation.Maximum	= max;
		m_data.display.Yscale.graduation.Value	= step;

		m_data.display.Yscale.step.Minimum		= step;
		m_data.display.Yscale.step.Maximum		= max;
		m_data.display.Yscale.step.Value		= step;

		m_data.display.Yscale.min.Minimum		= minY;
		m_data.display.Yscale.min.Maximum		= maxY;
		m_data.display.Yscale.min.Value		= min;

		m_data.display.Yscale.max.Minimum		= minY;
		m_data.display.Yscale.max.Maximum		= maxY;
		m_data.display.Yscale.max.Value		= step;
	}

	/// <summary>
	/// Handles status answers. Off the UI thread, it re-invokes itself with the same arguments. On
	/// the UI thread, it finds which status object answered by reference; answers from any other
	/// sender change nothing.
	/// </summary>
	private void onAnswer(object sender, byte[] answer)
	{
		if(m_data.panel.InvokeRequired)
		{
			object[] args = { sender, answer };
			m_data.panel.Invoke(new CFilter.AnswerEventHandler(onAnswer), args);
		}
		else if(sender == m_burnInStatus)
		{
			m_data.burnInStatus.set.Checked				= m_burnInStatus.Set;
			m_data.burnInStatus.completed.Checked			= m_burnInStatus.Completed;
			m_data.burnInStatus.failed.Checked				= m_burnInStatus.Failed;
			m_data.burnInStatus.reboot.Text				= m_burnInStatus.Reboot.ToString();
			m_data.burnInStatus.samples.Text				= m_burnInStatus.Time.ToString();
		}
		else if(sender == m_ltlStatus)
		{
			m_data.ltlStatus.hours.Text		= m_ltlStatus.Hours.ToString();
			m_data.ltlStatus.reboot.Text		= m_ltlStatus.Reboot.ToString();
			m_data.ltlStatus.Tmin.Text		= m_ltlStatus.MinTemperature.ToString();
			m_data.ltlStatus.Tmax.Text		= m_ltlStatus.MaxTemperature.ToString();
		}
	}

	/// <summary>
	/// Draws the burn-in samples in two colours: the temperature line (cyan) and the per-sample
	/// value line (red). Columns are shaded once the running error total passes the run's error
	/// limit. The Command and Samples casts are two views of m_burnIn and either may be null. With
	/// no samples, the display is reset. Otherwise Y is bounded by the temperature range and X runs
	/// from 0 to the sample count.
	/// </summary>
	private void paint_burnIn(Graphics g, RectangleF area)
	{
		const int min = 0;
		CBurnIn.Command run = (CBurnIn.Command)m_burnIn;
		CBurnIn.Samples samples = (CBurnIn.Samples)m_burnIn;
		if(samples == null)
		{		// empty
			init_display();
		}
		else
		{
			NumericTools.setValue(m_data.display.Yscale.min, (int)samples.MinTemperature);
			NumericTools.setValue(m_data.display.Yscale.max, (int)samples.MaxTemperature);
			NumericTools.setValue(m_data.display.Xscale.min, min);
			NumericTools.setValue(m_data.display.Xscale.max, samples.Count);
	
			// set X min max
			ScaleInfoX.min	= 0;
			ScaleInfoX.max	= samples.Count;
		}

		// color for visibility
		Color cTc		= Color.Cyan;
		Color cReboot	= Color.Red;
		// Red with alpha 0x3F (about 25% opacity), so the curves stay visible through the shaded
		// failure columns.
		Color cFailure	= Color.FromArgb(0x3FFF0000);

		// draw grid
		draw_grid(40, 100, 30, 10, 7);		// graduationX, stepX, graduationY, stepY, deltaY

		// draw samples
		if(run != null)
		{							// show vertical lines for burn in transitions
			// The previous point starts at 0. A segment is drawn only when the previous X is at or
			// right of area.Left, so points scrolled left of the plot are not joined.
			float Xprev = 0;
			float Ytcprev = 0;
			float Yrebootprev = 0;
			// In sequence mode the run is split into four equal phases. Example: Duration 100
			// gives marks at 25, 50 and 75, plus the end mark at 100 drawn just below.
			if(run.Pattern == CNvramBurnInRun.PATTERN.SEQUENCE)
			{
				draw_vertical(g, area, run.Duration/4);				// mark transition 00->55
				draw_vertical(g, area, run.Duration*2/4);				// ..transition 55->aa
				draw_vertical(g, area, run.Duration*3/4);				// ..transition aa->ff
			}
			draw_vertical(g, area, run.Duration);					// draw vertical line at burn in end

			if(samples != null)
			{
				int Errors	= 0;
				// The loop starts at ScaleInfoX.min as draw_grid left it, so samples before the
				// current origin are neither drawn nor added to Errors.
				for(int index=ScaleInfoX.min; index<samples.Count; index++)
				{
					// Sample index i is placed at X data value i+1, so the first sample sits one
					// unit right of the origin.
					float		X		= (float)(TranslateX+PixelX(index+1f));
					int			value	= samples[index];
					// The value is plotted as an offset above the Y scale minimum, sharing the
					// temperature axis.
					float		Yreboot	= PixelY(ScaleInfoY.min+value);
					float		Ytc	= PixelY(samples.Temperature(index));
	
					if(Xprev >= area.Left)
					{
						// Errors holds the sum of the values of the earlier visited samples.
						// Example: with run.Error 2 and values 1,1,1,1, the fourth segment sees
						// Errors 3 and is the first one shaded.
						if(Errors > run.Error)		// show Errors error in pink
						{
							using (Brush failure = new SolidBrush(cFailure))
								g.FillRectangle(failure, Xprev, area.Top, (X-Xprev), area.Height);
						}
						m_pen.Color	= cReboot;
						g.DrawLine(m_pen, Xprev, Yrebootprev, X, Yreboot);
						m_pen.Color	= cTc;
						g.DrawLine(m_pen, Xprev, Ytcprev, X, Ytc);
					}
					// Every sample's errors count, drawn or not.
					Errors += value;
					Xprev		= X;
					Ytcprev		= Ytc;
					Yrebootprev	= Yreboot;
				}
			}
		}

		Legend[] table	= {
			new Legend(Legend.Shape.Line, cTc, "Temperature(°C)"),
			new Legend(Legend.Shape.Line, cReboot, "Reboot"),
			new Legend(Legend.Shape.Rectangle, cFailure, "Failure")
		};

		paint_legend(table);
	}

	/// <summary>
	/// Draws every loaded log on a shared hour axis, each offset by its header hour, as three
	/// lines: temperature, channelizer count and per-sample value. Nothing but the background is
	/// drawn while m_ltl is null. The Y-previous variables live outside the per-log loop, so they
	/// carry over from one log to the next, while Xprev restarts at 0 for each log.
	/// </summary>
	private void paint_longTermLog(Graphics g, RectangleF area)
	{
		// Starting values widen the Y range. The result is min(200, lowest sample minimum) and
		// max(-54, highest sample maximum). Example: data from 20 to 40 gives a range of 20..40;
		// data from 250 to 260 gives 200..260.
		int			globalMin	= 200;
		int			globalMax	= -54;
		float		Ytc			= 0;
		float		YrebootPrev	= 0;
		float		YchannelizersPrev	= 0;


		if(m_ltl != null)
		{		// get the min, max from data
			int	hoursMin	= 0;
			int	hoursMax	= 0;

			for(int index=0; index<m_ltl.Length; index++)
			{
				CLongTermLog.Header header = (CLongTermLog.Header)m_ltl[index];
				CLongTermLog.Samples samples = (CLongTermLog.Samples)m_ltl[index];
				// hoursMin comes from the first array element, and hoursMax from the last
				// element's Hours plus its sample count. Example: with the last log at hour 100
				// holding 50 samples, X ends at 150.
				if(index == 0)
				{		// first LTL
					hoursMin	= header.Hours;
				}
				hoursMax	= samples.Count+header.Hours;

				if(samples.MinTemperature < globalMin)
				{
					globalMin	= samples.MinTemperature;
				}
				if(samples.MaxTemperature > globalMax)
				{
					globalMax	= samples.MaxTemperature;
				}
			}


			NumericTools.setValue(m_data.display.Yscale.min, globalMin);
			NumericTools.setValue(m_data.display.Yscale.max, globalMax);
			NumericTools.setValue(m_data.display.Xscale.min, hoursMin);
			NumericTools.setValue(m_data.display.Xscale.max, hoursMax);
			ScaleInfoX.min	= hoursMin;
			ScaleInfoX.max	= hoursMax;

			// colors to use for visibiolity
			Color cTc		= Color.Cyan;	// normal shadow
			Color cReboot	= Color.Red;
			Color cChannelizer	= Color.Violet;	// channelizer shadow

			// draw grid
			draw_grid(50, 400, 30, 10, 32);		// graduationX, stepX, graduationY, stepY, deltaY
	
			// draw for all data
			for(int ltlIndex=0; m_ltl!=null && ltlIndex<m_ltl.Length; ltlIndex++)
			{
				CLongTermLog.Header header = (CLongTermLog.Header)m_ltl[ltlIndex];
				CLongTermLog.Samples samples = (CLongTermLog.Samples)m_ltl[ltlIndex];
				// draw samples
				float	Xprev	= 0;
				draw_vertical(g, area, header.Hours);
				draw_vertical(g, area, samples.Count+header.Hours);
				for(int index=0; index<samples.Count; index++)
				{
					// Example: with header.Hours 100, sample 0 is placed at X 101.
					float	X		= (float)(TranslateX+PixelX((float)header.Hours+index+1));
					float	Yc		= PixelY(samples.Temperature(index));
					// The channelizer count and the per-sample value are both plotted as offsets
					// above the Y scale minimum.
					float	YnumChannelizers	= PixelY(ScaleInfoY.min+samples.Channelizers(index));
					float	Yreboot	= PixelY(ScaleInfoY.min+samples[index]);
	
					if(Xprev >= area.Left)
					{
						m_pen.Color	= cTc;
						g.DrawLine(m_pen, Xprev, Ytc, X, Yc);
						m_pen.Color	= cChannelizer;
						g.DrawLine(m_pen, Xprev, YchannelizersPrev, X, YnumChannelizers);
						m_pen.Color	= cReboot;
						g.DrawLine(m_pen, Xprev, YrebootPrev, X, Yreboot);
					}
					Xprev			= X;
					Ytc			= Yc;
					YrebootPrev		= Yreboot;
					YchannelizersPrev	= YnumChannelizers;
				}
			}

			Legend[] table	= {
				new Legend(Legend.Shape.Line, cTc, "Temperature(°C)"),
				new Legend(Legend.Shape.Line, cReboot, "Reboot"),
				new Legend(Legend.Shape.Line, cChannelizer, "Channelizers")
			};

			paint_legend(table);
		}
	}

	/// <summary>
	/// Draws one spectrum trace. With no samples, the display is reset. Otherwise X spans
	/// samples.Start..samples.Stop and Y spans samples.Min..Max.
	/// </summary>
	private void paint_spectrum(Graphics g, RectangleF area)
	{
		CSpectrum.Samples samples = (CSpectrum.Samples)m_spectrum;
		if(samples == null)
		{		// empty
			init_display();
		}
		else
		{
			NumericTools.setValue(m_data.display.Yscale.min, samples.Min);
			NumericTools.setValue(m_data.display.Yscale.max, samples.Max);
			NumericTools.setValue(m_data.display.Xscale.min, samples.Start);
			NumericTools.setValue(m_data.display.Xscale.max, samples.Stop);
			// set X min max
			ScaleInfoX.min	= samples.Start;
			ScaleInfoX.max	= samples.Stop;
		}

		// draw grid
		draw_grid(50, 100, 30, 20, 0);		// graduationX, stepX, graduationY, stepY, deltaY

		// draw samples
		if(samples != null && samples.Count > 0)
		{
			int	fStart	= samples.Start;
			int	fStop	= samples.Stop;
			// The spacing below is derived from m_spectrum.Size, not from samples.Count.
			int	fSamples	= m_spectrum.Size;

			// start with position
			float	Xprev	= 0;
			float	Yprev	= 0;
			draw_vertical(g, area, fStart);
			draw_vertical(g, area, fStop);

			// use color cyan signals
			Color color = Color.Cyan;
			m_pen.Color	= color;

			for(int index=0; index<samples.Count; index++)
			{
				int divider		= fSamples - 1;
				// Each index is spread linearly with integer division, so the last index maps to
				// Stop only when Count equals Size. Example: Start 300, Stop 2348, Size 2048:
				// index 1 gives 2048/2047 = 1, so X = 302; index 2047 gives X = 2349.
				float	X		= (float)(TranslateX+PixelX((float)(((fStop - fStart)*index)/divider)+fStart+1));
				float	Y		= PixelY(samples[index]);

				if(Xprev >= area.Left)
				{
					g.DrawLine(m_pen, Xprev, Yprev, X, Y);
				}
				Xprev	= X;
				Yprev	= Y;
			}
			// Re-reading is offered only once a spectrum with samples has been painted.
			m_data.readAgain.Enabled	= true;
		}

		Legend[] table	= {
			new Legend(Legend.Shape.Line, Color.Cyan, "dBm")
		};
		paint_legend(table);
	}

	/// <summary>
	/// Shared handler for the three mode buttons. If none is checked, m_request keeps its previous
	/// value, and the panels follow it.
	/// </summary>
	private void onModeChanged(object sender, EventArgs e)
	{
		if(m_data.modeBurnIn.Checked)
		{			// hide readAgen button
			m_request	= REQUEST.BURN_IN;
			m_data.readAgain.Visible	= false;
		}
		else if(m_data.modeLTL.Checked)
		{			// hide readAgen button
			m_request	= REQUEST.LTL;
			m_data.readAgain.Visible	= false;
		}
		else if(m_data.modeSpectrum.Checked)
		{
			m_request	= REQUEST.SPECTRUM;
			m_data.readAgain.Visible	= true;
			m_data.readAgain.Enabled	= false;		// no samples yet
		}

		// set panel visible status
		m_data.burnInRun.panel.Visible	= ((m_request == REQUEST.BURN_IN)	? true : false);
		m_data.spectrumRun.panel.Visible	= ((m_request == REQUEST.SPECTRUM)	? true : false);
		m_data.burnInStatus.panel.Visible	= ((m_request == REQUEST.BURN_IN)	? true : false);
		m_data.ltlStatus.panel.Visible	= ((m_request == REQUEST.LTL)	? true : false);

		Invalidate();
	}

	/// <summary>
	/// The wideband box disables the band group while checked and swaps the spectrum parameter
	/// sets. Every other check box routed here only triggers a repaint.
	/// </summary>
	private void onCheckedChanged(object sender, EventArgs e)
	{
		CheckBox widebandCheckBox = m_data.spectrumRun.wideband;
		if(sender == widebandCheckBox)
		{
			m_data.spectrumRun.band.Enabled	= ((widebandCheckBox.Checked == false) ? true : false);
			m_data.spectrumRun.updateParams(m_data.spectrumRun.wideband.Checked);
		}
		else
		{
			Invalidate();
		}
	}

	/// <summary>
	/// Done callback of the probe request that onClick queues ahead of the capture. A probe without
	/// an answer leaves the previous m_probe in place.
	/// </summary>
	private void onDeviceProbed(CRequest req)
	{
		if(m_data.panel.InvokeRequired)
		{
			object[] args	= { req };
			m_data.panel.Invoke(new System.Action<CRequest>(onDeviceProbed), args);
		}
		else
		{
			CVersion.Probe probe = req.Probe;
			if(probe != null && probe.Answer)
			{		// set the OS byte in spectrum
				m_probe		= probe;
			}
		}
	}

	/// <summary>
	/// Shared click handler for every button on the tab. Each branch builds a request from the
	/// current controls and raises Request.
	/// </summary>
	private void onClick(object sender, EventArgs e)
	{
		Data data = m_data;
		Data.BurnInRun burnIn = data.burnInRun;
		if(sender == burnIn.start || sender == burnIn.stop)
		{
			CNvramBurnInRun run	= new CNvramBurnInRun();

			// Start and stop send the same command, differing only in the Run flag. If neither
			// pattern button is checked, Pattern keeps the value the new object was created with.
			run.Run		= (sender == m_data.burnInRun.start) ? true : false;
			run.Delay		= m_data.burnInRun.delay.Checked;
			run.Halt	= m_data.burnInRun.halt.Checked;
			if(m_data.burnInRun.pattern_all.Checked)
			{
				run.Pattern	= CNvramBurnInRun.PATTERN.COUNTINUOUSLY;
			}
			else if(m_data.burnInRun.pattern_seq.Checked)
			{
				run.Pattern	= CNvramBurnInRun.PATTERN.SEQUENCE;
			}
			run.Error		= decimal.ToInt32(m_data.burnInRun.errors.Value);
			run.Duration	= decimal.ToInt32(m_data.burnInRun.duration.Value);

			CRequest req	= new CRequest(run);
			if(Request != null)
			{
				Request(this, req);
			} 
		}
		else if(sender == data.burnInStatus.update)
		{
			CRequest req	= new CRequest(m_burnInStatus);
			if(Request != null)
			{
				Request(this, req);
			}
		}
		else if(sender == data.ltlStatus.update)
		{
			CRequest req	= new CRequest(m_ltlStatus);
			if(Request != null)
			{
				Request(this, req);
			}
		}
		else if(sender == data.spectrumRun.start)
		{
			// Disabled until paint_spectrum draws samples from the new capture.
			data.readAgain.Enabled	= false;

			// Takes the first checked position button. If none is checked, m_capture keeps its
			// previous position.
			if(m_data.spectrumRun.sat_A.Checked)
			{
				m_capture.Position		= POSITION.A;
			}
			else if(m_data.spectrumRun.sat_B.Checked)
			{
				m_capture.Position		= POSITION.B;
			}
			else if(m_data.spectrumRun.sat_C.Checked)
			{
				m_capture.Position		= POSITION.C;
			}
			else if(m_data.spectrumRun.sat_D.Checked)
			{
				m_capture.Position		= POSITION.D;
			}
			m_capture.Wideband	= m_data.spectrumRun.wideband.Checked;
			m_capture.Polarization	= (m_data.spectrumRun.horizontal.Checked == false) ? POLARIZATION.VERTICAL : POLARIZATION.HORIZONTAL;
			m_capture.Band			= (m_data.spectrumRun.high.Checked == false) ? BAND.LOW : BAND.HIGH;
			m_capture.Start			= decimal.ToInt32(m_data.spectrumRun.freq_start.Value);
			m_capture.Stop			= decimal.ToInt32(m_data.spectrumRun.freq_stop.Value);

			// The probe request is pushed before the capture, and onDeviceProbed stores its result
			// for the next read.
			CRequestList list			= new CRequestList();
			CRequest req			= new CRequest(CRequest.TYPE.DEVICE_PROBE);
			req.Done				= onDeviceProbed;
			list.pushBack(req);
			list.pushBack(new CRequest(m_capture));
			if(Request != null)
			{
				Request(this, list);
			}

			m_spectrum.Capture		= m_capture;
		}
		else if(sender == data.read)
		{
			// The read depends on the mode. Burn-in sends m_burnIn itself to be filled. LTL
			// subscribes onLtlArrayChanged, which appends each returned log to m_ltl without
			// clearing the existing ones. Spectrum clears m_spectrum for the OS of the last
			// answered probe before requesting.
			switch(m_request)
			{
				case REQUEST.BURN_IN:
				{
					CRequest req	= new CRequest(m_burnIn);
					if(Request != null)
					{
						Request(this, req);
					}
				}	break;
				case REQUEST.LTL:
				{
					CRequest req	= new CRequest(CRequest.TYPE.SELFTEST_LTL);
					req.LongTermLog	+= onLtlArrayChanged;
					if(Request != null)
					{
						Request(this, req);
					}
				}	break;
				case REQUEST.SPECTRUM:
				{
					if(m_probe != null)
					{
						m_spectrum.clear(m_probe.Os);
					}
					else
					{
						m_spectrum.clear(OS.UNKNOWN);
					}
					CRequest req	= new CRequest(CRequest.TYPE.SELFTEST_SPECTRUM);
					req.Spectrum	= m_spectrum;
					req.Probe		= m_probe;
					if(Request != null)
					{
						Request(this, req);
					}
				}	break;
			}
		}
		else if(sender == data.readAgain)
		{
			// Acts only in spectrum mode. It calls readAgain instead of clear, then sends the same
			// request as a normal spectrum read.
			if(m_request == REQUEST.SPECTRUM)
			{
				m_spectrum.readAgain();
				CRequest req	= new CRequest(CRequest.TYPE.SELFTEST_SPECTRUM);
				req.Spectrum	= m_spectrum;
				req.Probe		= m_probe;
				if(Request != null)
				{
					Request(this, req);
				}
			}
		}
	}

	#region Drag and Drop
	/// <summary>
	/// The copy effect is set only when the drag carries an attachment; otherwise the effect is
	/// left unchanged.
	/// </summary>
	private void onDragEnter(object sender, DragEventArgs e)
	{
		if(DragTools.getFirstAttachment(e) != null)
		{
			e.Effect = DragDropEffects.Copy;
		}
	}

	private void onDragDrop(object sender, DragEventArgs e)
	{
		loadFile(DragTools.getFirstAttachment(e));
	}

	private void onDragLeave(object sender, EventArgs e)
	{
	}
	#endregion

	#region Copy/Paste
	/// <summary>
	/// The type string only tests whether a mode is selected; the dialog title is fixed. loadFile
	/// does nothing for a null name.
	/// </summary>
	private void onContextMenuLoad(object sender, EventArgs e)
	{
		string type		= null;

		switch(m_request)
		{
			case REQUEST.BURN_IN:
				type	= "Select Burn In File";
				break;
			case REQUEST.LTL:
				type	= "Select LTL File";
				break;
			case REQUEST.SPECTRUM:
				type	= "Select Spectrum File";
				break;
		}
		if(type != null)
		{		// valid
			CFileDialog dialog	= new CFileDialog();
			string file		= dialog.open("Select Binary File", CFileDialog.EXT.BIN);
			loadFile(file);
		}
	}

	/// <summary>
	/// Only spectrum mode puts real data on the clipboard; every other mode puts the text "Not
	/// supported". The second argument keeps the data on the clipboard after the application exits.
	/// </summary>
	private void onContextMenuCopy(object sender, EventArgs e)
	{
		string data;
		switch(m_request)
		{
			case REQUEST.BURN_IN:
				data	= "Not supported";
				break;
			case REQUEST.LTL:
				data	= "Not supported";
				break;
			case REQUEST.SPECTRUM:
				data	= m_spectrum.ClipboardData;
				break;
			default:
				data	= "Not supported";
				break;
		}
		Clipboard.SetDataObject(data, true);
	}
	#endregion

	/// <summary>
	/// Repaints only in manual mode. In autoscale mode draw_grid writes these controls itself
	/// during paint, so a repaint here is not needed.
	/// </summary>
	private void onXValueChanged(object sender, EventArgs e)
	{
		if(m_data.display.Xscale.autoscale.Checked == false)
		{
			Invalidate();
		}
	}

	private void onYValueChanged(object sender, EventArgs e)
	{
		if(m_data.display.Yscale.autoscale.Checked == false)
		{
			Invalidate();
		}
	}

	/// <summary>
	/// Writes the entered value into m_capture, then writes m_capture's value back, so the control
	/// shows the value as read back from the capture object.
	/// </summary>
	private void onSamplesValueChanged(object sender, EventArgs e)
	{
		if(sender == m_data.spectrumRun.FFT)
		{		// check if FFT has changed
			m_capture.RunPasses		= (uint)decimal.ToInt32(m_data.spectrumRun.FFT.Value);
			NumericTools.setValue(m_data.spectrumRun.FFT, m_capture.RunPasses);
		}
		else if(sender == m_data.spectrumRun.samples)
		{		// check if samples has changed
			m_capture.Samples		= decimal.ToInt32(m_data.spectrumRun.samples.Value);
			NumericTools.setValue(m_data.spectrumRun.samples, m_capture.Samples);
		}
	}

	/// <summary>
	/// Fills the run and status controls from a burn-in header, re-invoking itself on the UI thread
	/// when needed. Either view may be null, and then its controls are left alone.
	/// </summary>
	private void onBurnInHeaderChanged(CBurnIn burnIn)
	{
		if(m_data.panel.InvokeRequired)
		{
			object[] args	= { burnIn };
			m_data.panel.Invoke(new CBurnIn.HeaderChangedEventHandler(onBurnInHeaderChanged), args);
		}
		else
		{
			CBurnIn.Command run	= (CBurnIn.Command)burnIn;
			if(run != null)
			{
				m_data.burnInRun.delay.Checked	= run.Delay;
				m_data.burnInRun.halt.Checked	= run.Halt;
				m_data.burnInRun.pattern_all.Checked	= ((run.Pattern == CNvramBurnInRun.PATTERN.COUNTINUOUSLY) ? true : false);
				m_data.burnInRun.pattern_seq.Checked	= ((run.Pattern == CNvramBurnInRun.PATTERN.SEQUENCE) ? true : false);
				NumericTools.setValue(m_data.burnInRun.errors, (decimal)run.Error);
				NumericTools.setValue(m_data.burnInRun.duration, (decimal)run.Duration);
			}

			CBurnIn.Status status	= (CBurnIn.Status)burnIn;
			if(status != null)
			{
				m_data.burnInStatus.set.Checked		= status.Set;
				m_data.burnInStatus.completed.Checked	= status.Completed;
				m_data.burnInStatus.failed.Checked	= status.Failed;
				m_data.burnInStatus.reboot.Text		= status.Reboot.ToString();
				m_data.burnInStatus.samples.Text		= status.Time.ToString();
			}
			Invalidate();
		}
	}

	private void onNewSamples(CSpectrum spectrum)
	{
		if(m_data.panel.InvokeRequired)
		{
			object[] args	= { spectrum };
			m_data.panel.Invoke(new CSpectrum.SamplesRetrievedEventHandler(onNewSamples), args);
		}
		else
		{
			Invalidate();
		}
	}

	private void onNewSamples(CBurnIn burnIn)
	{
		if(m_data.panel.InvokeRequired)
		{
			object[] args	= { burnIn };
			m_data.panel.Invoke(new CBurnIn.SamplesRetrievedEventHandler(onNewSamples), args);
		}
		else
		{
			Invalidate();
		}
	}

	/// <summary>
	/// A null log clears every loaded log. Otherwise the array grows by one, the log is appended
	/// and the array is re-sorted. Logs with the same hour are not merged here; loadFile checks for
	/// that before calling.
	/// </summary>
	private void onLtlArrayChanged(CLongTermLog ltl)
	{
		if(m_data.panel.InvokeRequired)
		{
			object[] args	= { ltl };
			m_data.panel.Invoke(new CLongTermLog.LtlChangedEventHandler(onLtlArrayChanged), args);
		}
		else
		{		// append the new element and keep the array sorted
			if(ltl == null)
			{
				m_ltl	= null;
			}
			else if(m_ltl == null)
			{
				m_ltl	= new CLongTermLog[1];
				m_ltl[0]	= ltl;
			}
			else
			{
				Array.Resize(ref m_ltl, m_ltl.Length+1);
				m_ltl[m_ltl.Length-1]	= ltl;
			}
			if(m_ltl != null)
			{
				Array.Sort(m_ltl, new CLtlComparer());
			}
			Invalidate();
		}
	}

	/// <summary>
	/// For each axis: in autoscale mode the origin, graduation and step controls are disabled, the
	/// scale is computed from the min and max controls, and the result is written back to the
	/// controls. In manual mode the scale is read from the controls. The X axis is settled before
	/// the Y axis, then the grid is painted.
	/// </summary>
	private void draw_grid(int graduationX, int stepX, int graduationY, int stepY, int deltaY)
	{
		// set X scale info
		bool autoscale		= m_data.display.Xscale.autoscale.Checked;
		m_data.display.Xscale.origin.Enabled		= ((autoscale == false) ? true : false);
		m_data.display.Xscale.graduation.Enabled	= ((autoscale == false) ? true : false);
		m_data.display.Xscale.step.Enabled		= ((autoscale == false) ? true : false);
		if(autoscale)
		{		// guess the x range
			int	minimum	= decimal.ToInt32(m_data.display.Xscale.min.Value);
			int	maximum	= decimal.ToInt32(m_data.display.Xscale.max.Value);
			autoscaleX(graduationX, stepX, minimum, maximum);
			m_data.display.Xscale.set(ScaleInfoX);
		}
		else
		{
			ScaleInfoX.min		= decimal.ToInt32(m_data.display.Xscale.origin.Value);
			ScaleInfoX.graduation	= decimal.ToInt32(m_data.display.Xscale.graduation.Value);
			ScaleInfoX.step		= decimal.ToInt32(m_data.display.Xscale.step.Value);
		}

		// set Y scale info
		autoscale			= m_data.display.Yscale.autoscale.Checked;
		m_data.display.Yscale.origin.Enabled		= ((autoscale == false) ? true : false);
		m_data.display.Yscale.graduation.Enabled	= ((autoscale == false) ? true : false);
		m_data.display.Yscale.step.Enabled		= ((autoscale == false) ? true : false);
		if(autoscale)
		{		// guess the y range
			int	minimum	= decimal.ToInt32(m_data.display.Yscale.min.Value);
			int	maximum	= decimal.ToInt32(m_data.display.Yscale.max.Value);
			int	origin;
			// The Y range is stretched to at least deltaY above the minimum. Example: min 20, max
			// 25, deltaY 7 gives origin 27 and max 27. With deltaY 0 (spectrum), the max is left
			// as it is unless it is below the min.
			origin			= deltaY + minimum;
			maximum			= ((maximum >= origin) ? maximum : origin);
			autoscaleY(graduationY, stepY, minimum, maximum);
			m_data.display.Yscale.set(ScaleInfoY);
		}
		else
		{
			ScaleInfoY.min		= decimal.ToInt32(m_data.display.Yscale.origin.Value);
			ScaleInfoY.graduation	= decimal.ToInt32(m_data.display.Yscale.graduation.Value);
			ScaleInfoY.step		= decimal.ToInt32(m_data.display.Yscale.step.Value);
		}

		paint_grid(m_data.display.Xscale.axis.Checked, m_data.display.Yscale.axis.Checked);
	}

	/// <summary>
	/// Draws a full-height marker at data value x, skipping it when it lies left of the plot. The
	/// pen keeps width 3 and this colour for later strokes until they are set again.
	/// </summary>
	private void draw_vertical(Graphics g, RectangleF area, int x)
	{
		m_pen.Width			= 3;
		Color color			= Color.GreenYellow;
		m_pen.Color			= color;
		float	X		= (float)(TranslateX+PixelX(x));
		if(X >= area.Left)
		{
			g.DrawLine(m_pen, X, area.Top, X, area.Bottom);
		}
	}

	/// <summary>
	/// Parses a dropped or chosen binary file for the current mode: an 8-byte header followed by a
	/// body of the remaining length, which is read only if setHeader accepts the header. Spectrum
	/// mode and a null name change nothing. Burn-in data is loaded into the existing m_burnIn.
	/// </summary>
	private void loadFile(string file)
	{
		if(file != null)
		{
			switch(m_request)
			{
				case REQUEST.BURN_IN:
				{
					CBinaryFile binFile	= new CBinaryFile(file);
					if(m_burnIn.setHeader(binFile.read(8), binFile.Length-8))
					{
						m_burnIn.add(binFile.read());
					}
					binFile.close();
				}	break;
				case REQUEST.LTL:
				{
					CLongTermLog ltl	= new CLongTermLog();

					CBinaryFile binFile	= new CBinaryFile(file);
					if(ltl.setHeader(binFile.read(8), binFile.Length-8))
					{
						ltl.add(binFile.read());
					}
					binFile.close();
					// check if this LTL has to replace other one due to it has the same hour
					bool replaced	= false;
					int index	= 0;
					// Every loaded log with the same Hours is replaced by the new one. A log with
					// no match is appended through onLtlArrayChanged, which sorts the array and
					// repaints.
					while(m_ltl != null && index<m_ltl.Length)
					{
						CLongTermLog myLtl = m_ltl[index];
						if(myLtl != null && ltl.Hours == myLtl.Hours)
						{		// same one has to replace it
							m_ltl[index]	= ltl;
							replaced		= true;
						}
						index++;
					}

					if(!replaced)
					{
						onLtlArrayChanged(ltl);
					}
				}	break;
			}
		}
	}
}
