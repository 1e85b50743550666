/*
 * Builds the self-test tab around its controls and workers. The constructor creates the burn-in,
 * spectrum, capture and status objects, hooks the form's mode, button, checkbox and scale-spinner
 * events and the workers' events, and sets spinner ranges and start values from the run classes.
 * Only then does it call init_display and select burn-in mode.
 */
using System;
using System.Windows.Forms;

public partial class CTabDevSelftest
{
	/// <summary>
	/// Self-test view on its controls: burn-in run and status, long-term log status, spectrum
	/// capture, display scales and the plot with its load and copy menu.
	/// </summary>
	public CTabDevSelftest(CResource resource, Data data)
		: base(resource, data.plot, new ScaleInfo(), new ScaleInfo())
	{
		m_data = data;
		m_request = REQUEST.NONE;
		m_burnIn = new CBurnIn();
		m_spectrum = new CSpectrum();
		m_capture = new CSpectrumAcquisitionRun();
		m_burnInStatus = new CNvramBurnInStatus();
		m_ltlStatus = new CNvramLtlStatus();

		// The mode handlers are attached before modeBurnIn is checked at the end, so that check
		// can already raise onModeChanged.
		data.modeBurnIn.CheckedChanged += onModeChanged;
		data.modeLTL.CheckedChanged += onModeChanged;
		data.modeSpectrum.CheckedChanged += onModeChanged;
		foreach (Button button in new[] { data.burnInRun.start, data.burnInRun.stop, data.burnInStatus.update, data.ltlStatus.update, data.spectrumRun.start, data.read, data.readAgain })
			button.Click += onClick;
		foreach (CheckBox box in new[] { data.spectrumRun.wideband, data.display.Xscale.axis, data.display.Xscale.autoscale, data.display.Yscale.axis, data.display.Yscale.autoscale })
			box.CheckedChanged += onCheckedChanged;
		foreach (NumericUpDown x in new[] { data.display.Xscale.origin, data.display.Xscale.graduation, data.display.Xscale.step, data.display.Xscale.min, data.display.Xscale.max })
			x.ValueChanged += onXValueChanged;
		foreach (NumericUpDown y in new[] { data.display.Yscale.origin, data.display.Yscale.graduation, data.display.Yscale.step, data.display.Yscale.min, data.display.Yscale.max })
			y.ValueChanged += onYValueChanged;

		m_burnIn.HeaderChanged += onBurnInHeaderChanged;
		// Burn-in and spectrum runs share onNewSamples, and both status requests share onAnswer,
		// so those handlers serve either source.
		m_burnIn.SamplesRetrieved += onNewSamples;
		m_spectrum.SamplesRetrieved += onNewSamples;
		m_burnInStatus.Answer += onAnswer;
		m_ltlStatus.Answer += onAnswer;

		data.plot.AllowDrop = true;
		data.plot.DragEnter += onDragEnter;
		data.plot.DragDrop += onDragDrop;
		data.plot.DragLeave += onDragLeave;
		data.plot.ContextMenuStrip = new CContextMenu(new CContextMenu.Item[] {
			new CContextMenu.Item(null, "Load file", onContextMenuLoad),
			new CContextMenu.Item(null, "Copy to clipboard", onContextMenuCopy) });

		data.burnInRun.errors.Minimum = CNvramBurnInRun.ERROR_MIN;
		data.burnInRun.errors.Maximum = CNvramBurnInRun.ERROR_MAX;
		data.burnInRun.duration.Minimum = CNvramBurnInRun.DURATION_MIN;
		data.burnInRun.duration.Maximum = CNvramBurnInRun.DURATION_MAX;
		foreach (NumericUpDown freq in new[] { data.spectrumRun.freq_start, data.spectrumRun.freq_stop })
		{
			freq.Minimum = CSpectrumAcquisitionRun.FREQ_MIN;
			freq.Maximum = CSpectrumAcquisitionRun.FREQ_MAX;
		}
		// Values are set only after Minimum and Maximum, because a NumericUpDown throws when given
		// a value outside its range.
		data.spectrumRun.freq_start.Value = m_capture.Start;
		data.spectrumRun.freq_stop.Value = m_capture.Stop;
		data.spectrumRun.samples.Minimum = CSpectrumAcquisitionRun.SAMPLES_MIN;
		data.spectrumRun.samples.Maximum = CSpectrumAcquisitionRun.SAMPLES_MAX;
		data.spectrumRun.samples.Value = m_capture.Samples;
		// The cap of 5 is set before RunPasses is assigned, so a default above 5 would throw here.
		data.spectrumRun.FFT.Maximum = 5;
		data.spectrumRun.FFT.Value = m_capture.RunPasses;
		// These handlers are subscribed after the defaults are written, so filling in the spinners
		// does not call onSamplesValueChanged.
		data.spectrumRun.samples.ValueChanged += onSamplesValueChanged;
		data.spectrumRun.FFT.ValueChanged += onSamplesValueChanged;
		data.spectrumRun.quatroParams.startFreq = data.spectrumRun.freq_start.Value;
		data.spectrumRun.quatroParams.stopFreq = data.spectrumRun.freq_stop.Value;
		data.spectrumRun.quatroParams.samples = data.spectrumRun.samples.Value;

		init_display();
		// Burn-in mode is selected last, after init_display.
		data.modeBurnIn.Checked = true;
		data.readAgain.Visible = false;
	}
}
