/*
 * Runs a frame generator panel. A checked list of protocol groups filters a list of predefined
 * frames, and the selected frame's send bytes, answer size, toggle and voltage flags are copied
 * into the editors while its properties go to a PropertyGrid. Send raises Request with either the
 * selected frame or, in manual mode, a custom frame built from the hex text boxes. Replies come
 * back through each frame's Answer event and are passed to the UI thread to be shown as hex and to
 * refresh the grid. The group array, the filter items and the 32 byte boxes are matched to each
 * other by index.
 */
using System;
using System.Windows.Forms;

namespace UCIIP
{
	public partial class FrameGenPanel : Panel
    {
		public event RequestEventHandler Request;

		/// <summary>
		/// Same order as the filter items, so index i of the checked list gives m_group[i].Flag.
		/// </summary>
		private Group[] m_group;
		/// <summary>
		/// Every known frame, including ones the current filter hides; the frames list holds only a
		/// filtered subset of these same references.
		/// </summary>
		private CFilter[] m_frame;
		/// <summary>
		/// One box per byte of the frame being sent; the array length of 32 also sets the maximum
		/// of both size controls.
		/// </summary>
		private TextBox[] m_textBox;

		/// <summary>
		/// BringToFront puts the shown panel above its sibling panels in the same parent;
		/// Invalidate forces a repaint.
		/// </summary>
		public void onTabVisibleChanged(bool visible)
		{
			this.Visible = visible;
			//
			if (visible == true) this.BringToFront();
			//
			this.Invalidate();
		}

		public FrameGenPanel()
        {
			this.Dock = DockStyle.Fill;
			//
			// Required by Visual Designer support
			//
			InitializeComponent();
			//
			// Init Events
			//
			sendBytes.ValueChanged += new EventHandler(onValueChanged);
			// With CheckOnClick set, a click toggles the check and changes the selection, and that
			// rebuilds the frame list.
			filter.SelectedIndexChanged += new EventHandler(onSelectedFilterChanged);
			filter.DoubleClick += new EventHandler(onSelectedFilterChanged);
			send.Click += new EventHandler(onClick);
			crc.Click += new EventHandler(onClick);
			manual.CheckedChanged += new EventHandler(onCheckedChanged);
			propertyGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(onPropertyValueChanged);
			//
			// Init textboxes
			//
			m_textBox = new TextBox[32];
			// Each box holds one byte as two hex digits and stays hidden and read-only until a
			// size is chosen and manual mode is on.
			for (int i=0; i<m_textBox.Length; i++)
			{
				TextBox t = new TextBox();
				t.Text = "00";
				t.Size = new System.Drawing.Size(20, 20);
				t.MaxLength = 2;
				t.Visible = false;
				t.ReadOnly = true;
				t.TextChanged += new EventHandler(textBox_TextChanged);
				t.KeyDown += new KeyEventHandler(textBox_KeyDown);
				t.KeyPress += new KeyPressEventHandler(textBox_KeyPressed);
				m_textBox[i] = t;
				sendBuffer.Controls.Add(t);
			}
			// Sizes are capped at the box count so that onValueChanged and SendBuffer never index
			// past m_textBox.
			sendBytes.Maximum = m_textBox.Length;
			sendBytes.Minimum = 0;
			sendBytes.Value = 0;
			//
			receiveBytes.Maximum = m_textBox.Length;
			receiveBytes.Minimum = 0;
			receiveBytes.Value = 0;
			//
			// Init Filter
			//
			createFilter(0x00010000);
			//
			// Init a list of frames
			//
			CFilter[] FRAME = new CFilter[]
			{
				new CLornerexResetDB(),
				new CLornerexResetDBExt(),
				new CFrameReset(),
				new CFrameFriendlyName(),
				new CFrameGetCfgVersion(),
				new CFrameGetSwVersion(),
				new CFrameGetTemperature(),
				new CLornerexGetTemperature(),
				new CFrameGetOutputPort(),

				new CFrameDlnbCfgRequest(),
				new CFrameDlnbConfig(),
				new CFrameDlnbCommit(),

				new CFramePowerOffI(0),
				new CFrameChannelChangeI(0),
				new CFrameOpWriteI(0,0),
				new CFrameOpReadI(0, 0),

				new CFramePowerOffII(0),
				new CFrameSwitchOnCwCenterII(0),
				new CFrameSwitchOnCwCenter20MHZII(0),
				new CFrameSwitchAllOnII(0),
				new CFrameChannelChangeII(0),
				new CFrameOpChanWriteII(0,0),
				new CFrameOpChanReadII(0,0),
				new CFrameOpWriteII(0,0),
				new CFrameOpReadII(0,0),
				new CFrameOpReadFilteredII1(0,0),

				new CFrameUbAvail(),
				new CFrameUbPin(),
				new CFrameUbInUse(),
				new CFrameUbFreq(0),
				new CFrameUbSwitches(0),
				
				new CNvramEnterPersoWo(0),
				new CNvramEnterPersoRo(0),
				new CNvramEnterProgWo(0),
				new CNvramEnterProgRo(0),
				
				new CNvramEnterPersoWoRle(0),
				new CNvramEnterProgWoLz(0),
				new CNvramEnterProgWoLzBurst(0),
				
				new CNvramEnterCaptureRo(),
				new CNvramEnterCaptureRo(0x07),
				
				new CSpectrumAcquisitionRun(),
				new CSpectrumAcquisitionRestart(),
				
				new CNvramRead(),
				new CNvramConfirm(0),
				
				new CNvramExtFrame1(0),
				new CNvramExtFrame2(0),
				new CNvramExtFrame3(0),
				new CNvramExtFrame4(0),
				new CNvramExtFrame5(0),
				
				new CFrameUbBandwidth(0),
				
				new CMxlSetNoiseFigure(),
				
				new CFrameGetChannelPower(),
				
				new CFrameGetGPADC(),
				new CFrameGetCustFactory1(),
				new CFrameGetCustFactory2(),
				new CFrameSetCustFactory1(),
				new CFrameSetCustFactory2(),
				
				new CFrameAgcRestore(),
				new CFrameAgcAnalogEmulation(),
				new CFrameAgcFreezeOverall(),
				new CFrameAgcAutomatic(),
				new CFrameAgcFreezeInternal(),
				
				new CFrameGetCustSerial1(),
				new CFrameGetCustSerial2(),
				new CFrameSetCustSerial1(),
				new CFrameSetCustSerial2(),
				
				new CMxlUnlock(),
				
				new CNvramCodeRelocate(0),
				new CNvramCrc(),
				
				new CFrameLowPower(),
				new CFrameTuneAllUB(),
				new CNvramBurnInRun(),
				new CNvramBurnInStatus(),
				new CNvramLtlStatus(),
				
				new CFrameDaisyChainDiscover(),
				new CFrameDaisyChainConfig(),
				new CFrameSetGPADCLow(),
				new CFrameSetGPADCHigh(),
				
				new CDiSEqCFrame(0x02, false),
				new CDiSEqCFrame(0x03, false),
				new CDiSEqCWriteComPortFrame(),
				new CDiSEqCWriteUncomPortFrame(),
				new CDiSEqCFrame(0x10, true),
				new CDiSEqCFrame(0x14, true),
				new CDiSEqCFrame(0x15, true),
				
#region SOLDELIN
				new MCGetSerialFrame(),
				new MCGetUserBandFrame(),
				new MCGetPowerStatusFrame(),
				new MCGetSwVersionFrame(),
				new MCGetTemperatureFrame(),
#endregion
				
				new CSatCRChannelChange(),
				new CSatCRChannelSwitchOnOff(),
				};
			m_frame = FRAME;
			//
			for (int i=0; i<m_frame.Length; i++)
			{
				// Every predefined frame reports its replies to onAnswer, whether it is listed or
				// not.
				m_frame[i].Answer += new CFilter.AnswerEventHandler(onAnswer);
				// Starts with only the LORNEREX group (0x00010000) listed, matching the initial
				// check state set by createFilter.
				if ((m_frame[i].Flag & 0x00010000u) != 0) frames.Items.Add(m_frame[i]);
			}
			//
			// Init Events
			//
			frames.SelectedIndexChanged += new EventHandler(onSelectedFrameChanged);
			// The handler is attached before this line so that selecting index 0 fills the editors
			// and the grid for the first frame.
			frames.SelectedIndex = 0;
		}

		/// <summary>
		/// Rebuilds the group list and sets each group's check state from initMask.
		/// </summary>
		protected void createFilter(int initMask)
		{
			Group[] g = new Group[]
			{
				new Group("EN50494", 0x00000100),
				new Group("EN50607", 0x00000200),
				new Group("LORNEREX", 0x00010000),
				new Group("SELLADOR", 0x00020000),
				new Group("ADVANCED", 0x00000400),
				new Group("SKY Italia", 0x00000800),
				new Group("SKY UK", 0x00008000),
				new Group("DLNB", 0x00000020),
				new Group("AGC", 0x00001000),
				new Group("SOLDELIN", 0x00002000),
				new Group("DiSEqC 1.0/2.0", 0x00040000),
				};
			m_group = g;

			filter.Items.Clear();
			filter.Items.AddRange(g);
			for (int i=0; i<filter.Items.Count; i++)
			{
				// A group starts checked when its flag meets initMask. 0x00010000 checks only
				// LORNEREX, which matches the initial list built at construction.
				bool c = (g[i].Flag & initMask) != 0;
				filter.SetItemChecked(i, c);
			}
		}

		/// <summary>
		/// Shown in the checked list by Name through ToString; Flag is the bit that frames must
		/// share to be listed.
		/// </summary>
		private class Group
		{
			public string Name;
			public uint Flag;
			public Group(string name, uint flag) { Name = name; Flag = flag; }
			public override string ToString() { return Name; }
		}

		/// <summary>
		/// Matches by reference against m_frame; returns null when nothing is selected.
		/// </summary>
		protected CFilter getSelectedFilter()
		{
			object t = frames.SelectedItem;
			for (int i=0; i<m_frame.Length; i++)
			{
				if (t == m_frame[i])
				{
					return m_frame[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Once a box holds two digits, focus moves to the next visible box with its text selected,
		/// so typing replaces it. The loop stops one short of the end because the last box has no
		/// next box.
		/// </summary>
		protected void textBox_TextChanged(object sender, EventArgs e)
		{
			TextBox t = sender as TextBox;
			if (t != null && t.Text.Length == 2)
			{
				for (int i=0; i<m_textBox.Length-1; i++)
				{
					if (sender == m_textBox[i] && m_textBox[i+1].Visible == true)
					{
						int ndx = i+1;
						m_textBox[ndx].Select();
						m_textBox[ndx].Select(0, 2);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Arrow keys cross into the neighbour box only at the text edges: Left when the caret is
		/// at 0, Right when it is at 2, after both digits. Otherwise they move inside the box as
		/// usual.
		/// </summary>
		protected void textBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyData == Keys.Left || e.KeyCode == Keys.Right)
			{
				var t = sender as TextBox;
				if (t != null)
				{
					for (int i=0; i<m_textBox.Length; i++)
					{
						if (sender == m_textBox[i])
						{
							if (e.KeyData == Keys.Left && i > 0 && t.SelectionStart == 0)
							{
								e.Handled = true;
								m_textBox[i-1].Select();
							}
							if (e.KeyData == Keys.Right && i < m_textBox.Length - 1)
							{
								int ndx = i+1;
								if (m_textBox[ndx].Visible == true && t.SelectionStart == 2)
								{
									e.Handled = true;
									m_textBox[ndx].Select();
								}
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Only hex digits and backspace (code 8) reach the box; setting Handled drops every other
		/// typed character. SendBuffer still checks each box's value before use.
		/// </summary>
		protected void textBox_KeyPressed(object sender, KeyPressEventArgs e)
		{
			if (!(e.KeyChar >= 'a' && e.KeyChar <= 'f' ||
				  e.KeyChar >= 'A' && e.KeyChar <= 'F' ||
				  e.KeyChar >= '0' && e.KeyChar <= '9' ||
				  e.KeyChar == 8))
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Shows exactly the first sendBytes.Value boxes; for example, a value of 5 shows boxes 0
		/// to 4 and hides 5 to 31.
		/// </summary>
		protected void onValueChanged(object sender, EventArgs e)
		{
			for (int i=0; i<m_textBox.Length; i++)
			{
				bool v = i < sendBytes.Value;
				m_textBox[i].Visible = v;
			}
		}

		/// <summary>
		/// frame.send.Length must not exceed sendBytes.Maximum (32). sendBytes is set first so that
		/// the boxes written below are already visible.
		/// </summary>
		protected void onSelectedFrameChanged(object sender, EventArgs e)
		{
			CPic.Frame frame = (CPic.Frame)getSelectedFilter();
			if (frame == null)
			{
				sendBytes.Value = 0;
				receiveBytes.Value = 0;
				toggle.Checked = false;
				nonToggle.Checked = true;
				V13to18.Checked = false;
				V18to13.Checked = false;
				propertyGrid.SelectedObject = null;
			}
			else
			{
				sendBytes.Value = frame.send.Length;
				receiveBytes.Value = frame.receive;
				nonToggle.Checked = !frame.toggle;
				toggle.Checked = frame.toggle;
				V13to18.Checked = frame.init;
				V18to13.Checked = frame.term;
				//
				for (int i=0; i<frame.send.Length; i++)
				{
					// Each byte is written as two upper-case hex digits, for example 10 becomes
					// "0A".
					m_textBox[i].Text = frame.send[i].ToString("X2");
				}
				propertyGrid.SelectedObject = getSelectedFilter();
				// Moves focus back to the list, because the text box selection moves triggered
				// above may take it.
				frames.Select();
			}
		}

		/// <summary>
		/// ORs the flags of all checked groups into a mask and lists every frame sharing at least
		/// one bit. For example, checking EN50494 (0x100) and DLNB (0x20) gives 0x120.
		/// </summary>
		protected void onSelectedFilterChanged(object sender, EventArgs e)
		{
			uint mask = 0;
			for (int i=0; i<m_group.Length; i++)
			{
				if (filter.GetItemChecked(i)) mask |= m_group[i].Flag;
			}
			//
			frames.Items.Clear();
			for (int i=0; i<m_frame.Length; i++)
			{
				if ((m_frame[i].Flag & mask) != 0) frames.Items.Add(m_frame[i]);
			}
		}

		protected void onClick(object sender, EventArgs e)
		{
			if (sender == send)
			{
				receiveBuffer.Text = "";
				//
				CFilter t = null;
				// Automatic mode sends the selected predefined frame object as it stands.
				if (manual.Checked == false)
				{
					//
					// Automatic
					//
					t = getSelectedFilter();
				}
				else
				{
					//
					// Manual
					//
					byte[] buffer = SendBuffer;
					// SendBuffer has already written "Invalid Frame" to the receive box when it
					// returns null.
					if (buffer == null) return;
					// The custom frame takes the typed bytes, the expected reply size, and the
					// toggle and voltage choices. It is not in m_frame, so its replies update the
					// receive box but never refresh the grid.
					t = new CCustomFrame(buffer,
						(int)receiveBytes.Value,
						toggle.Checked,
						V13to18.Checked,
						V18to13.Checked,
						0);
					t.Answer += new CFilter.AnswerEventHandler(onAnswer);
				}
				//
				RequestEventHandler handler = Request;
				// Request is copied to a local first so the null check and the call use the same
				// delegate.
				if (handler != null) handler(this, new CRequest(t));
			}
			else if (sender == crc)
			{
				//
				// Compute CRC
				//
				byte[] buffer = SendBuffer;
				// Needs at least two bytes. The checksum overwrites the last visible box; for
				// example, with a size of 4 it goes into box 3.
				if (buffer != null && buffer.Length > 1)
				{
					byte c = CCrcFrame.checksum(buffer, buffer.Length);
					m_textBox[buffer.Length-1].Text = c.ToString("X2");
				}
			}
		}

		/// <summary>
		/// Manual mode unlocks the size, voltage and CRC controls and makes the byte boxes
		/// editable. When it is turned on, box 1 is focused with both digits selected.
		/// </summary>
		protected void onCheckedChanged(object sender, EventArgs e)
		{
			bool enable = manual.Checked;
			groupFrameSizes.Enabled = enable;
			voltageGroupBox.Enabled = enable;
			crc.Enabled = enable;
			//
			for (int i = 0; i < m_textBox.Length; i++)
			{
				m_textBox[i].ReadOnly = !enable;
				if (i == 1 && enable)
				{
					m_textBox[1].Select();
					m_textBox[1].Select(0, 2);
				}
			}
		}

        #region Incoming results

		protected void onPropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
		{
			// Reloads the editors from the selected frame, so a grid edit to its send bytes or
			// flags shows in the boxes.
			onSelectedFrameChanged(null, null);
		}

		/// <summary>
		/// Every reply is shown as hex; the grid is refreshed only when the sender is one of the
		/// predefined frames it may be displaying.
		/// </summary>
		private void onAnswer(object sender, byte[] answer)
		{
			onRichTextChanged(answer);
			for (int i=0; i<m_frame.Length; i++)
			{
				if (m_frame[i] == sender)
				{
					onPropertyChanged(answer);
					break;
				}
			}
		}

		delegate void AnswerEventHandler(byte[] answer);

		private void onPropertyChanged(byte[] answer)
		{
			// InvokeRequired required compares the thread ID of the
			// calling thread to the thread ID of the creating thread.
			// If these threads are different, it returns true.
			if (this.propertyGrid.InvokeRequired)
			{
				// Invoke blocks the calling thread until this method has run again on the UI
				// thread, where it takes the Refresh branch.
				AnswerEventHandler d = new AnswerEventHandler(onPropertyChanged);
				this.propertyGrid.Invoke(d, new object[] { answer });
			}
			else
			{
				propertyGrid.Refresh();
			}
		}

		private void onRichTextChanged(byte[] answer)
		{
			// InvokeRequired required compares the thread ID of the
			// calling thread to the thread ID of the creating thread.
			// If these threads are different, it returns true.
			if (this.receiveBuffer.InvokeRequired)
			{
				AnswerEventHandler d = new AnswerEventHandler(onRichTextChanged);
				this.receiveBuffer.Invoke(d, new object[] { answer });
			}
			else
			{
				// A null answer clears the box instead of showing hex.
				receiveBuffer.Text = answer==null ? "" : CStringConverter.ToHex(answer, answer.Length);
			}
		}
        #endregion
    }
}
