/*
 * A Windows Forms view that shows one device's channel configuration on two output tab sets and
 * draws wires from the device picture to per-output buttons. It also handles saving the
 * configuration, sending it to a programmer or device, and reading it back. The constructor
 * creates one CTabDevOut per Data.Output slot and binds it to a panel, button and legacy icon.
 * setConfig then lays the view out for a CDevice and stores it in m_dev, which every later handler
 * reads. Grid edits return through onMapChanged, onStandardChanged and onConfigChanged, and
 * sending to a device runs as a chain: control_Click, then onDeviceProbed, then
 * onDeviceConfigured, once for each chip of a multi-chip item.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using UCIIP;

public class CTabDevConfig : ConfigView
{
	/// <summary>
	/// Shared layout data; the constructor fills its output array with one Output per tab set,
	/// indexed in step with m_out.
	/// </summary>
	private Data m_data;
	/// <summary>
	/// One output editor per entry of m_data.output; index 0 uses the first tab set, every other
	/// index uses the second.
	/// </summary>
	private CTabDevOut[] m_out;
	/// <summary>
	/// Set only by setConfig when the device has a current channel config; the click and send
	/// handlers use it directly, so they assume setConfig has already run.
	/// </summary>
	private CDevice m_dev;
	private SatInputCtrl m_inputCtrl;
	/// <summary>
	/// 0 during a single write; onDeviceProbed sets it to 1 for multi-chip items and
	/// onDeviceConfigured increments it after each further chip is confirmed.
	/// </summary>
	private uint m_writeMultiConfigStep;
	/// <summary>
	/// Number of chips to program in one send: reset to 1 by the send button, and raised to 2, 3 or
	/// 4 by onDeviceProbed for some items.
	/// </summary>
	private uint m_writeMultiConfigSize;
	/// <summary>
	/// Passed to Module1.getConnectMsg; it starts at 2 from the constructor and is set to 1 only
	/// for item 5620.
	/// </summary>
	private uint m_writeMultiConfigPortInc;
	/// <summary>
	/// Chip index being programmed; it starts at the probed chip number and wraps to 0 when it
	/// reaches m_writeMultiConfigSize.
	/// </summary>
	private uint m_writeMultiConfigInstance;
	/// <summary>
	/// RuntimeCfg captured when a device send starts, then written back in onDeviceProbed.
	/// </summary>
	private uint m_writeConfigVersion;

	public event             RequestEventHandler Request;
	/// <summary>
	/// The delegate is copied to a local before the null test, so a handler removed between the
	/// test and the call cannot lead to a call on null.
	/// </summary>
	protected       void raise_Request(object value0, CRequest value1) { RequestEventHandler RequestEvent = this.Request; if (RequestEvent != null) { RequestEvent(value0, value1); } }

	public event             GroupChangeEventHandler GroupChange;
	protected       void raise_GroupChange(Int32 value0, bool value1) { GroupChangeEventHandler GroupChangeEvent = this.GroupChange; if (GroupChangeEvent != null) { GroupChangeEvent(value0, value1); } }

	public event             ConfigEventHandler ConfigChange;
	protected       void raise_ConfigChange(CDevice value0) { ConfigEventHandler ConfigChangeEvent = this.ConfigChange; if (ConfigChangeEvent != null) { ConfigChangeEvent(value0); } }

	public event             LoadFileEventHandler LoadFile;
	protected       void raise_LoadFile(String value0) { LoadFileEventHandler LoadFileEvent = this.LoadFile; if (LoadFileEvent != null) { LoadFileEvent(value0); } }

	public delegate void GroupChangeEventHandler(Int32 mask, bool alignment);
	public delegate void ConfigEventHandler(CDevice device);
	public delegate void LoadFileEventHandler(String filename);
	public delegate void DeviceChangedEventHandler(CDevice dev);

	/// <summary>
	/// initialized becomes true only after the last step, so if any step throws, the finally block
	/// disposes the half-built control and the exception still propagates.
	/// </summary>
	public CTabDevConfig(CResource resource, Data data)
	{
		m_data = data;
		// Default port increment for connection prompts until a probe sets another value.
		m_writeMultiConfigPortInc = 2;
		bool initialized = false;
		try
		{
			SatInputCtrl inputCtrl = new SatInputCtrl(resource);
			this.m_inputCtrl = inputCtrl;
			this.Controls.Add(inputCtrl);
			// Each BringToFront call raises its control above the previous one, so the output
			// buttons end up topmost, above the wires and the newly added input control.
			this.m_inputCtrl.BringToFront();
			this.m_wires.BringToFront();
			this.cmdPanel.BringToFront();
			this.outputBtn0.BringToFront();
			this.outputBtn1.BringToFront();
			this.legacyIcon0.Image = resource.get(CResource.ICON.LEGACY);
			this.legacyIcon1.Image = resource.get(CResource.ICON.LEGACY);

			System.Drawing.Size size;
			Image output_btn_img = resource.get(CResource.ICON.ARROW_RIGHT);
			// A single reference tab is shared by every output editor.
			CTabRefTp tab_ref = new CTabRefTp(resource, data.ref_tp);
			tab_ref.Help += data.help_topic;
			// Sized from data.output, which Data's constructor always makes two long.
			this.m_out = new CTabDevOut[data.output.Length];
			for (int i = 0; i < this.m_out.Length; i++)
			{
				// Index 0 is bound to the first tab set, right-split panel 1, outputBtn0 and
				// legacyIcon0; any other index gets the second tab set, panel 2, outputBtn1 and
				// legacyIcon1.
				if (i == 0)
				{
					this.m_out[0] = new CTabDevOut(0, resource, tab_ref, this.tab1SkyPage, this.tab1Page2, this.tab1Page3);
					m_out[0].m_data.grid.Name = "grid-0";
					// Replaces the slot with a new Output whose button is null; the button is
					// assigned just below, before the Visible setter can need it.
					this.m_data.output[0] = new Data.Output(this.splitContainerR.Panel1);
					this.tab1Page1.Controls.Add(this.m_out[0].m_data);
					this.m_data.output[0].button = this.outputBtn0;
					this.m_data.output[0].legacyIcon = this.legacyIcon0;
				}
				else
				{
					this.m_out[i] = new CTabDevOut(i, resource, tab_ref, this.tab2SkyPage, this.tab2Page2, this.tab2Page3);
					m_out[i].m_data.grid.Name = "grid-1";
					this.m_data.output[i] = new Data.Output(this.splitContainerR.Panel2);
					this.tab2Page1.Controls.Add(this.m_out[i].m_data);
					this.m_data.output[i].button = this.outputBtn1;
					this.m_data.output[i].legacyIcon = this.legacyIcon1;
				}
				this.m_data.output[i].button.Text = "";
				size = new System.Drawing.Size(24, 24);
				this.m_data.output[i].button.Size = size;
				this.m_data.output[i].button.Image = output_btn_img;
				// The button and the legacy icon share button_Click, which tells them apart by
				// comparing the sender.
				this.m_data.output[i].button.Click += new System.EventHandler(this.button_Click);
				this.m_data.output[i].legacyIcon.Click += new System.EventHandler(this.button_Click);
				this.m_data.output[i].legacyIcon.BringToFront();
				// Both the normal grid and the alignment grid of each output report to onGridCmd.
				this.m_out[i].m_data.ChannelCmdEvent += new UserBandsGrid.ChannelCmdEventHandler(this.onGridCmd);
				this.m_out[i].m_allignGrid.ChannelCmdEvent += new UserBandsGrid.ChannelCmdEventHandler(this.onGridCmd);
			}
			this.saveFileBtn.Text = resource.get(CResource.STRING.SAVE_TO_FILE);
			this.saveFileBtn.Click += new System.EventHandler(this.control_Click);
			this.sendProgrammerBtn.Text = resource.get(CResource.STRING.SAVE_TO_PROGRAMMER);
			this.sendProgrammerBtn.Click += new System.EventHandler(this.control_Click);
			this.send2OduBtn.Text = resource.get(CResource.STRING.SAVE_TO_DEVICE);
			this.send2OduBtn.Click += new System.EventHandler(this.control_Click);
			this.readOduBtn.Click += new System.EventHandler(this.control_Click);

			// Drops are accepted only when Module1.checkDsqFile returns a file name for the
			// dragged data.
			this.AllowDrop = true;
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.onDragEnter);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.onDragDrop);
			this.DragLeave += new System.EventHandler(this.onDragLeave);
			initialized = true;
		}
		finally
		{
			if (!initialized)
				base.Dispose(true);
		}
	}

	/// <summary>
	/// Does nothing if dev or its CurrentChannelConfig is null, leaving m_dev and the view
	/// unchanged. Otherwise it updates the labels, tab pages, wire start points, input control,
	/// per-output editors and wire end points, in that order.
	/// </summary>
	public void setConfig(CDevice dev)
	{
		if (dev != null)
		{
			CDevChannel.Config channel = dev.CurrentChannelConfig;
			if (channel != null)
			{
				this.m_dev = dev;

				this.pictureBox.Image = dev.Image;

				itemLabel.Text = "Item: " + dev.ToString();
				configLabel.Text = "Configuration: " + CStringConverter.firmware(dev.RuntimeCfg, '.');
				// A zero firmware value is shown as a bare "FW: ".
				if (dev.RuntimeFw == 0)
					fwLabel.Text = "FW: ";
				else
					fwLabel.Text = "FW: " + CStringConverter.firmware(dev.RuntimeFw, '.');
				// In legacy mode, the first output label depends on whether port 0's mask shares a
				// bit with LegacyMask, while the second always reads "Legacy output". For example,
				// LegacyMask 0b01 and mask 0b11 give "Legacy output".
				if (dev.Config.Legacy == true)
				{
					DevOutput pos = dev.Port[0];
					if ((dev.LegacyMask & pos.Mask) != 0)
						this.outLabel1.Text = "Legacy output";
					else
						this.outLabel1.Text = "No signal";
					this.outLabel2.Text = "Legacy output";
				}
				else
				{
						this.outLabel1.Text = "No signal";
						this.outLabel2.Text = "No signal";
				}
				bool sky_status = dev.Config.Mode == CDevChannel.MODE.FIXED;
				this.SetStaticMode(sky_status);
				CDevConfig cfg = dev.Config;
				// The DLNB status is shown only for FIXED mode with Dlnb set, and is hidden in
				// every other case.
				if (cfg.Mode == CDevChannel.MODE.FIXED && cfg.Dlnb == true)
				{
					this.SetDlnbStatus(cfg.DlnbStatus);
				}
				else
				{
					this.dlnbStatus.Visible = false;
				}
				// The second page of each tab control is inserted at position 1 only when Align
				// reports items for mask 15; otherwise it is removed and hidden.
				if (dev.Channel.Align.getItemsCount(15) > 0)
				{
					Module1.InsertTab(tabCtrl1, tab1Page2, 1);
					Module1.InsertTab(tabCtrl2, tab2Page2, 1);
				}
				else
				{
					this.tabCtrl1.TabPages.Remove(this.tab1Page2);
					this.tab1Page2.Visible = false;
					this.tabCtrl2.TabPages.Remove(this.tab2Page2);
					this.tab2Page2.Visible = false;
				}
				if (dev.Config.SupportSky == true)
				{
					// Sky pages go to position 2 of both tab controls, after the optional second
					// page.
					Module1.InsertTab(this.tabCtrl1, this.tab1SkyPage, 2);
					Module1.InsertTab(this.tabCtrl2, this.tab2SkyPage, 2);
				}
				else
				{
					this.tabCtrl1.TabPages.Remove(this.tab1SkyPage);
					this.tab1SkyPage.Visible = false;
					this.tabCtrl2.TabPages.Remove(this.tab2SkyPage);
					this.tab2SkyPage.Visible = false;
				}
				CRange range = dev.Range;
				// Every config receives the device range each time. The Handled flag makes sure
				// the three handlers are attached once per config object, so calling setConfig
				// again does not deliver events twice.
				for (int i = 0; i < channel.cfg.Length; i++)
				{
					channel.cfg[i].Range = range;
					DB_DEV_Config db = channel.cfg[i];
					if ((db.Handled == false))
					{
						db.Handled = true;
						channel.cfg[i].MapChanged += new DB_DEV_Config.MapChangedEventHandler(this.onMapChanged);
						channel.cfg[i].StandardChanged += new DB_DEV_Config.StandardChangedEventHandler(this.onStandardChanged);
						channel.cfg[i].ConfigChanged += new DB_DEV_Config.ConfigChangedEventHandler(this.onConfigChanged);
					}
				}
				// Default button positions are relative to the picture box: entries 0 and 1 both
				// start at its origin, and entries 2 and 3 sit 60 and 90 pixels lower.
				int iLeft = this.pictureBox.Location.X;
				int iTop = this.pictureBox.Location.Y;
				Point[] output_pos = new Point[4];
				output_pos[0] = new Point(iLeft, iTop);
				output_pos[1] = new Point(iLeft, iTop);
				output_pos[2] = new Point(iLeft, iTop + 60);
				output_pos[3] = new Point(iLeft, iTop + 90);
				// Old wire start points are cleared before the item-specific ones are set below.
				this.m_wires.Clear();

				int item = dev.Item;
				uint inputLeft = 0;
				uint height = 0;
				bool inputPlaced = false;
				// The item number picks the button positions and wire start points. Only cases
				// that set inputPlaced also give the input control's left offset and height.
				// Unlisted items keep the default positions, get no start point, and send the
				// input control to its fallback place.
				switch (item)
				{
					case 5151:
					case 5350:
					case 5351:
					case 5357:
					case 5374:
					case 5405:
					case 5619:
						inputLeft = 54;
						height = 206;
						output_pos[0] = new Point(iLeft + 388, iTop + 188);
						output_pos[1] = new Point(iLeft + 388, iTop + 290);
						this.m_wires.SetStartPoint(output_pos[0], 0);
						this.m_wires.SetStartPoint(output_pos[1], 1);
						inputPlaced = true;
						break;

					case 5294:
					case 5373:
					case 5376:
					case 5377:
					case 5387:
					case 5623:
						inputLeft = 52;
						height = 208;
						output_pos[0] = new Point(iLeft + 388, iTop + 188);
						output_pos[1] = new Point(iLeft + 388, iTop + 290);
						this.m_wires.SetStartPoint(output_pos[0], 0);
						this.m_wires.SetStartPoint(output_pos[1], 1);
						inputPlaced = true;
						break;

					case 5156:
						inputLeft = 60;
						height = 244;
						output_pos[0] = new Point(iLeft + 395, iTop + 153);
						output_pos[1] = new Point(iLeft + 395, iTop + 220);
						this.m_wires.SetStartPoint(output_pos[0], 0);
						this.m_wires.SetStartPoint(output_pos[1], 1);
						inputPlaced = true;
						break;

					case 5227:
						inputLeft = 60;
						height = 246;
						output_pos[0] = new Point(iLeft + 395, iTop + 242);
						this.m_wires.SetStartPoint(output_pos[0], 2);
						inputPlaced = true;
						break;

					case 5412:
					case 5413:
						{
							inputLeft = 78;
							height = 156;
							// The Y offsets grow with the chip number. For example, chip 2 puts
							// output 0 at iTop+332 (2*93+146) and output 1 at iTop+378 (2*92+194);
							// a chip number of 0 or less uses the base offsets.
							int chip = (int)this.m_dev.getOutputChipNumber();
							if (chip > 0)
							{
								output_pos[0] = new Point(iLeft + 334, iTop + chip * 93 + 146);
								output_pos[1] = new Point(iLeft + 334, iTop + chip * 92 + 194);
							}
							else
							{
								output_pos[0] = new Point(iLeft + 334, iTop + 146);
								output_pos[1] = new Point(iLeft + 334, iTop + 194);
							}
							this.m_wires.SetStartPoint(output_pos[0], 0);
							this.m_wires.SetStartPoint(output_pos[1], 1);
							inputPlaced = true;
							break;
						}

					case 5457:
					case 5458:
					case 5760:
						{
							inputLeft = 142;
							height = 144;
							int chips = (int)this.m_dev.getOutputChipNumber();
							// Wires are drawn shifted when the chip number is 1 or 3; the
							// positions come from dev.updateOutputOffset, which receives the array
							// itself.
							bool shifted = chips == 1 || chips == 3;
							dev.updateOutputOffset(output_pos);
							this.m_wires.SetStartPoint(output_pos[0], 0, shifted);
							this.m_wires.SetStartPoint(output_pos[1], 1, shifted);
							inputPlaced = true;
							break;
						}

					case 5620:
						inputLeft = 150;
						height = 146;
						this.m_dev.getOutputChipNumber();
						dev.updateOutputOffset(output_pos);
						this.m_wires.SetStartPoint(output_pos[1], 1, true);
						this.m_wires.SetStartPoint(output_pos[0], 0, false);
						inputPlaced = true;
						break;

					case 5643:
						inputLeft = 62;
						height = 208;
						output_pos[0] = new Point(iLeft + 395, iTop + 188);
						output_pos[1] = new Point(iLeft + 395, iTop + 290);
						this.m_wires.SetStartPoint(output_pos[0], 0);
						this.m_wires.SetStartPoint(output_pos[1], 1);
						inputPlaced = true;
						break;

					case 5228:
					case 5235:
					case 5274:
					case 5275:
					case 5278:
					case 5334:
					case 5335:
					case 5349:
					case 5398:
					case 5404:
					case 5436:
					case 5437:
					case 5707:
						output_pos[0] = new Point(iLeft + 305, iTop + 327);
						this.m_wires.SetStartPoint(output_pos[0], 2);
						break;

					case 5237:
					case 5238:
					case 5360:
					case 5375:
					case 5699:
						output_pos[0] = new Point(iLeft + 333, iTop + 230);
						this.m_wires.SetStartPoint(output_pos[0], 2);
						break;

					case 5520:
					case 5521:
					case 5611:
					case 5612:
					case 5613:
					case 5641:
					case 5656:
					case 5772:
					case 5787:
						output_pos[0] = new Point(iLeft + 335, iTop + 260);
						this.m_wires.SetStartPoint(output_pos[0], 2);
						break;

					case 5615:
					case 5642:
					case 5655:
					case 5679:
					case 5687:
					case 5693:
					case 5694:
					case 5700:
					case 5703:
					case 5704:
					case 5764:
						output_pos[0] = new Point(iLeft + 335, iTop + 255);
						this.m_wires.SetStartPoint(output_pos[0], 2);
						break;

					case 5621:
					case 5658:
					case 5814:
						output_pos[0] = new Point(iLeft + 338, iTop + 264);
						output_pos[1] = new Point(iLeft + 314, iTop + 264);
						this.m_wires.SetStartPoint(output_pos[1], 1, true);
						this.m_wires.SetStartPoint(output_pos[0], 0, false);
						break;

					case 5657:
						output_pos[0] = new Point(iLeft + 335, iTop + 255);
						output_pos[1] = new Point(iLeft + 260, iTop + 255);
						this.m_wires.SetStartPoint(output_pos[1], 1, true);
						this.m_wires.SetStartPoint(output_pos[0], 0, false);
						break;

					case 5762:
						output_pos[0] = new Point(iLeft + 356, iTop + 336);
						this.m_wires.SetStartPoint(output_pos[0], 2);
						break;

					case 5763:
						output_pos[0] = new Point(iLeft + 335, iTop + 312);
						this.m_wires.SetStartPoint(output_pos[0], 2);
						break;

					case 5851:
					case 5852:
						output_pos[0] = new Point(iLeft + 10, iTop + 152);
						this.m_wires.SetStartPoint(output_pos[0], 2, true);
						break;
				}
				// Items with a placed input pass false to setInputMode and use the case's left and
				// height; all others pass true and use the fixed position (100, 200).
				if (inputPlaced)
				{
					this.m_inputCtrl.setInputMode((byte)dev.Config.Input, false);
					this.m_inputCtrl.setPosition(inputLeft, height);
				}
				else
				{
					this.m_inputCtrl.setInputMode((byte)dev.Config.Input, true);
					this.m_inputCtrl.setPosition(100, 200);
				}
				// With Remap set, check_mapping may add or clear bits of channel.map before the
				// configuration is checked.
				if (this.m_dev.Config.Remap == true)
				{
					this.check_mapping(channel);
				}
				this.m_dev.checkConfig(null);

				// Outputs at or beyond dev.Port.Length are hidden together with their legacy icon.
				// For visible outputs, a zero port mask hides the panel and disables the button.
				for (int j = 0; j < this.m_out.Length; j++)
				{
					bool output_visible = j < dev.Port.Length;
					this.m_data.output[j].Visible = output_visible;
					Button btn = this.m_data.output[j].legacyIcon;
					if (btn != null)
						btn.Visible = output_visible;
					if (output_visible == true)
					{
						int mask = dev.Port[j].Mask;
						this.m_data.output[j].panel.Visible = mask != 0;
						this.m_data.output[j].button.Enabled = mask != 0;
						// In SINGLE output mode, the output's label is shown when the device has
						// no items for that port's mask.
						if (dev.Config.Output == CDevConfig.OUTPUT.SINGLE)
						{
							if (j == 0)
							{
								this.ShowOutput1Label(dev.getItemsCount((uint)mask) == 0);
							}
							else if (j == 1)
							{
								this.ShowOutput2Label(dev.getItemsCount((uint)mask) == 0);
							}
						}
						this.m_out[j].setConfig(dev, (uint)mask);
						this.m_data.output[j].button.Location = output_pos[j];
						if (this.m_data.output[j].legacyIcon != null)
						{
							// The icon sits just below its button; for example, a button at Y 200
							// with height 24 puts it at Y 224. It is enabled only if legacy is
							// supported at startup. Its image aligns left when legacy is on and
							// supported, and right otherwise.
							if ((dev.LegacyMask & mask) != 0)
							{
								int leftAlign = 0;
								bool legacy_support = dev.supportLegacyAtStartup(j);
								if ((dev.Config.Legacy == false) || (legacy_support == false))
									leftAlign = 1;
								Point btn_poi = output_pos[j];
								System.Drawing.Size btn_size = this.m_data.output[j].button.Size;
								btn_poi.Y += btn_size.Height;
								this.m_data.output[j].legacyIcon.Location = btn_poi;
								this.m_data.output[j].legacyIcon.Enabled = legacy_support;
								if (leftAlign == 0)
									this.m_data.output[j].legacyIcon.ImageAlign =  System.Drawing.ContentAlignment.MiddleLeft;
								else
									this.m_data.output[j].legacyIcon.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
							}
							else
							{
								this.m_data.output[j].legacyIcon.Visible = false;
							}
						}
						this.m_out[j].updateUserbandChecking();
					}
				}
				bool scrambling_status = dev.Config.Output == CDevConfig.OUTPUT.SHARED;
				this.SetSharedMode(scrambling_status);
				ControlPos loCtrl = this.getLoCtrl();
				ControlPos hiCtrl = this.getHiCtrl();
				// End points are set last, after the start points chosen by the item switch above.
				this.m_wires.SetEndPoints(hiCtrl, loCtrl, true);
			}
		}
	}

	/// <summary>
	/// Invoke runs synchronously on the UI thread, and the call re-enters this method, where
	/// InvokeRequired is false, so setConfig always runs on the UI thread.
	/// </summary>
	public void onDeviceChanged(CDevice dev)
	{
		if (this.InvokeRequired == true)
		{
			DeviceChangedEventHandler method = new DeviceChangedEventHandler(onDeviceChanged);
			object[] objArray1 = new object[1];
			objArray1[0] = dev;
			this.Invoke(method, objArray1);
		}
		else
		{
			this.setConfig(dev);
		}
	}

	public void onProgrammerDetection(bool detected)
	{
		// Only the three device buttons depend on a programmer; saving to a file stays available.
		this.sendProgrammerBtn.Enabled = detected;
		this.send2OduBtn.Enabled = detected;
		this.readOduBtn.Enabled = detected;
	}

	public void onTabVisibleChanged(bool visible)
	{
		this.Visible = visible;
		if (visible)
		{
			this.BringToFront();
			this.Invalidate();
		}
	}
	/// <summary>
	/// Only CMD_SELECTED_GROUP is handled. The mask comes from the output's grpMask, except in
	/// SHARED mode or on an alignment tab, where the device-wide GroupMask is used.
	/// </summary>
	public void onGridCmd(ChannelCmd cmd, int outputIdx)
	{
		if ( cmd == ChannelCmd.CMD_SELECTED_GROUP )
		{
			CDevice dev;
			Int32 mask;
			bool alignment = IsAlignmentTab(outputIdx);
			mask = (Int32)m_out[outputIdx].grpMask();
			dev = m_dev;
			// this is required here to take activated group in single output mode
			// in single mode this impact each bands, without having to remap or remerge
			if (dev.Config.Output == CDevConfig.OUTPUT.SHARED || alignment == true)
				mask = dev.GroupMask;
			raise_GroupChange(mask, alignment);
		}
	}

	private void control_Click(object sender, EventArgs e)
	{
		// The read button skips validation. With errors, a message is shown and sending stops, but
		// saving to a file still goes ahead. With warnings, answering No cancels any of the three
		// actions.
		if ( sender != readOduBtn )
		{
			if ( m_dev.Errors == true )
			{
				Module1.showError(("The current configuration is invalid\nSome errors have to be fixed prior continuing"));
				if ( sender == this.send2OduBtn ||  sender == this.sendProgrammerBtn )
				{
					return;
				}
			}
			else
			{
				if ( m_dev.Warnings == true )
				{
					if ( Module1.askYesNo(this, ("The current configuration raised some warnings\nDo you want do ignore them ?")) == false )
						return;
				}
			}
		}

		// Sending to the device resets the multi-chip state to one step of size 1, captures
		// RuntimeCfg, and raises a probe whose Done callback is onDeviceProbed.
		if ( sender == saveFileBtn ) { m_dev.ToLocalFile(); }
		else if ( sender == sendProgrammerBtn ) { CRequest req = new CRequest(CRequest.TYPE.PROGRAMMER_SEND_FRAME); CRequest filter = m_dev.ToDsq(null); if (filter != null) req.Filter = filter.Filter; raise_Request(this, req); }
		else if ( sender == send2OduBtn ) { CRequest req = new CRequest(CRequest.TYPE.DEVICE_PROBE); req.Done = onDeviceProbed; m_writeMultiConfigStep = 0; m_writeMultiConfigSize = 1; m_writeConfigVersion = m_dev.RuntimeCfg; raise_Request(this, req); }
		else if ( sender == readOduBtn ) { CRequest req = new CRequest(CRequest.TYPE.DEVICE_LOAD); raise_Request(this, req); }
	}

	/// <summary>
	/// Every output slot is tested against the sender. Either legacy icon toggles the same
	/// device-wide Legacy flag and raises ConfigChange; a button raises GroupChange with the same
	/// mask rule as onGridCmd.
	/// </summary>
	private void button_Click(object sender, EventArgs e)
	{
		for (int i = 0; i < this.m_out.Length; i++)
		{
			if (sender == this.m_data.output[i].button)
			{
				CDevice dev;
				Int32 mask;
				bool alignment = IsAlignmentTab(i);
				mask = (Int32)m_out[i].grpMask();
				dev = m_dev;
				// this is required here to take activated group in single output mode
				// in single mode this impact each bands, without having to remap or remerge
				if (dev.Config.Output == CDevConfig.OUTPUT.SHARED || alignment == true)
					mask = dev.GroupMask;
				raise_GroupChange(mask, alignment);
			}
			if (sender == this.m_data.output[i].legacyIcon)
			{
				CDevConfig cfg = this.m_dev.Config;
				cfg.Legacy = !cfg.Legacy;
				raise_ConfigChange(this.m_dev);
			}
		}
	}
	private void onDragEnter(object sender, DragEventArgs e)
	{
		// The effect is set only for a recognised file; otherwise it stays at the value the drag
		// arrived with.
		string file = Module1.checkDsqFile(e);
		if ( file != null )
			e.Effect = DragDropEffects.Copy;
	}
	private void onDragDrop(object sender, DragEventArgs e)
	{
		String filename = Module1.checkDsqFile(e);
		if (filename != null )
		  raise_LoadFile(filename);
	}
	private void onDragLeave(object sender, EventArgs e)
	{
	}

	/// <summary>
	/// Counts the bits of channel.map, then takes the map of each visible output holding sender
	/// after remapping it; when several hold it, the last one wins. Bits from index upward are then
	/// added until the count is reached.
	/// </summary>
	private void onMapChanged(DB_DEV_Config sender, int index)
	{
		CDevChannel.Config channel = this.m_dev == null ? null : this.m_dev.CurrentChannelConfig;
		if (channel != null)
		{
			UInt32 bits = channel.map;
			Int32 active = 0;
			if (bits != 0)
			{
				do
				{
					active += (int)(bits & 1);
					bits = bits >> 1;
				}
				while (bits != 0);
			}
			// Stays 0 when no visible output holds sender, so the filling loop below builds the
			// whole map starting at index.
			UInt32 tot = 0;
			for (int i = 0; i < this.m_out.Length; i++)
			{
				if ((this.m_data.output[i].panel.Visible))
				{
					if (this.m_out[i].hold(sender))
					{
						this.m_out[i].remap(sender, index);
						tot = this.m_out[i].map();
					}
				}
			}
			// Example: map 0b0111 (3 bits), tot 0b0001 and index 4 set bit 4, then bit 5, and stop
			// at 0b110001. The loop runs at most 32 times.
			int k = 0;
			do
			{
				uint rest = tot;
				int count = 0;
				if (tot != 0)
				{
					do
					{
						count += (int)(rest & 1);
						rest = rest >> 1;
					}
					while (rest != 0);
				}
				if (active <= count)
				{
					break;
				}
				// The & 0x1f wraps the bit position into 0..31, so filling past bit 31 continues
				// from bit 0.
				tot |= (uint)((1 << ((k + index) & 0x1f)));
				k++;
			}
			while (k < 0x20);
			channel.map = tot;
			for (int j = 0; j < this.m_out.Length; j++)
			{
				if ((this.m_data.output[j].panel.Visible))
				{
					this.m_out[j].updateUserbandMapping(tot);
				}
			}
		}
	}

	/// <summary>
	/// The standard is stored on sender before the outputs' maps are read, so the new channel map
	/// is the OR of the maps of all visible outputs after the change.
	/// </summary>
	private void onStandardChanged(DB_DEV_Config sender, STANDARD standard)
	{
		CDevChannel.Config channel = this.m_dev == null ? null : this.m_dev.CurrentChannelConfig;
		if (channel != null)
		{
			UInt32 tot = 0;
			sender._Standard = standard;
			for (int j = 0; j < this.m_out.Length; j++)
			{
				if (this.m_data.output[j].panel.Visible)
				{
					tot |= this.m_out[j].map();
				}
			}
			channel.map = tot;
			for (int i = 0; i < this.m_out.Length; i++)
			{
				if (this.m_data.output[i].panel.Visible)
				{
					this.m_out[i].updateUserband();
					this.m_out[i].updateUserbandMapping(channel.map);
				}
			}
		}
	}

	private void onConfigChanged(DB_DEV_Config sender)
	{
		CDevice dev = this.m_dev;
		if (dev != null)
		{
			// The device re-checks its configuration for the changed entry before the visible
			// outputs refresh their checking state.
			dev.checkConfig(sender);
			for (int i = 0; i < this.m_out.Length; i++)
			{
				if (this.m_data.output[i].panel.Visible)
				{
					this.m_out[i].updateUserbandChecking();
				}
			}
		}
	}

	/// <summary>
	/// Called as the Done action of the probe; it marshals to the UI thread the same way as
	/// onDeviceChanged.
	/// </summary>
	private void onDeviceProbed(CRequest req)
	{
		if ( this.InvokeRequired == true) { Action<CRequest> delegatee = onDeviceProbed; this.Invoke(delegatee, req); }
		else
		{
			CVersion.Probe probe = req.Probe;
			CDevice[] devices = probe == null ? null : probe.Devices;
			if ( devices == null || devices.Length == 0 )
			{
				Module1.showError(("The connected device was not properly recognized"));
				return;
			}
			int count = devices.Length;
			bool compatible;
			// Checking starts unless the probe returned exactly the object in m_dev. The full
			// version asks for confirmation, with a message that depends on compatibility.
			// Otherwise an incompatible device is refused and a compatible one still needs
			// confirmation.
			if (count != 1 || devices[0] != this.m_dev)
			{
				compatible = CVersion.isCompatibleDevice(this.m_dev.RuntimeCfg, devices[ 0 ].ProdCfg );
				if ( Module1.FULL_VERSION == false)
				{
					if ( compatible == false )
					{
						Module1.showError(("The connected device was not properly recognized"));
						return;
					}
					if ( Module1.confirmWarning(this, ("There is a mismatch between the current configuration and the connected device\nThe current database will be converted to the right format")) == false)
						return;
				}
				else
				{
					if ( compatible == false )
					{
						if ( Module1.confirmWarning(this, ("There is a mismatch between the current configuration and the connected device.\nContinue ?")) == false )
							return;
					}
					else
					{
						if ( Module1.confirmWarning(this, ("There is a mismatch between the current configuration and the connected device\nThe current database will be converted to the right format")) == false)
							return;
					}
				}
			}
			// For multi-chip items, this sets how many chips to program and starts at step 1 from
			// the probed chip number, which m_dev takes as well. Other items keep step 0 and size
			// 1, so only one write follows.
			int item = req.Probe.Devices[0].Item; uint nout;
			switch (item)
			{
				case 5412:
				case 5413:
					m_writeMultiConfigSize = 2;
					m_writeMultiConfigStep = 1;
					m_writeMultiConfigPortInc = 2;
					nout = req.Probe.Devices[0].getOutputChipNumber();
					m_writeMultiConfigInstance = nout;
					this.m_dev.setOutputChipNumber(nout);
					break;
				case 5620:
					m_writeMultiConfigSize = 3;
					m_writeMultiConfigStep = 1;
					m_writeMultiConfigPortInc = 1;
					nout = req.Probe.Devices[0].getOutputChipNumber();
					m_writeMultiConfigInstance = nout;
					this.m_dev.setOutputChipNumber(nout);
					break;
				case 5457:
				case 5458:
				case 5760:
					m_writeMultiConfigSize = 4;
					m_writeMultiConfigStep = 1;
					m_writeMultiConfigPortInc = 2;
					nout = req.Probe.Devices[0].getOutputChipNumber();
					m_writeMultiConfigInstance = nout;
					this.m_dev.setOutputChipNumber(nout);
					break;
			}

			String prdMsg = Module1.getConnectMsg(m_writeMultiConfigInstance, (int)m_writeMultiConfigPortInc);
			// After the switch, the step is only 0 or 1, so the connection prompt appears just for
			// multi-chip items; declining stops the send before anything is programmed.
			if ((m_writeMultiConfigStep == 1 || m_writeMultiConfigStep == 2) && !Module1.askToConnect(this, prdMsg) )
				return;

			CRequestList reqs = new CRequestList(); reqs.Probe = req.Probe;
			{
				// The low 8 bits are ignored. For example, a current 0x1203 and a captured 0x1201
				// share 0x12, so RuntimeCfg becomes 0x1201.
				uint current_cfg = this.m_dev.RuntimeCfg >> 8;
				uint probe_cfg = m_writeConfigVersion;
				if (current_cfg == (probe_cfg >> 8))
				{
					this.m_dev.RuntimeCfg = probe_cfg;
				}
			}
			// The full version always writes back the captured version and builds the frame with a
			// null name; otherwise the probe's FriendlyName is passed to ToDsq.
			if (Module1.FULL_VERSION == true )
			{
				this.m_dev.RuntimeCfg = m_writeConfigVersion;
				reqs.createProgRequest(this.m_dev.ToDsq(null));
			}
			else
			{
				reqs.createProgRequest(this.m_dev.ToDsq(req.Probe.FriendlyName));
			}
			reqs.setDoneAction(onDeviceConfigured);
			raise_Request(this, reqs);
		}
	}

	private void onDeviceConfigured(CRequest req)
	{
		if ( this.InvokeRequired == true) { Action<CRequest> delegatee = onDeviceConfigured; this.Invoke(delegatee, req); }
		else
		{
			// Continues while a multi-chip sequence has not reached its size. The instance
			// advances with a wrap, so size 3 and instance 2 give 0, and the view is refreshed for
			// that chip. Declining the prompt ends the sequence without offering a reset.
			if ( m_writeMultiConfigStep > 0 && m_writeMultiConfigStep != m_writeMultiConfigSize )
			{
				// Trace for size 2: the first completion finds step 1, programs again and sets
				// step 2; the second finds step 2 equal to the size and offers the reset.
				uint nout = this.m_writeMultiConfigInstance + 1; this.m_writeMultiConfigInstance = nout; if ( nout >= this.m_writeMultiConfigSize ) { this.m_writeMultiConfigInstance = 0; }
				this.m_dev.setOutputChipNumber(m_writeMultiConfigInstance);
				this.onDeviceChanged(m_dev);
				if ( Module1.askToConnect(this, Module1.getConnectMsg(m_writeMultiConfigInstance, (int)m_writeMultiConfigPortInc)) )
				{
					this.m_writeMultiConfigStep++;
					CRequestList reqs = new CRequestList();
					reqs.createProgRequest(this.m_dev.ToDsq(null));
					reqs.setDoneAction(onDeviceConfigured);
					raise_Request(this, reqs);
				}
			}
			else
			{
				// Reached after a single write or after the last chip; the reset is sent only if
				// the user agrees.
				if ( Module1.askYesNo(this, ("You need to restart the device to take the modification into acount.\nWould you like to perform a reset now ?")) == true )
				{
					raise_Request(this, new CRequest(new CFrameReset()));
				}
			}
		}
	}

	/*
	 * if there is not yet banks reserved for this usage, this function
	 * try to remap the group in order to have recorded bank with enough room the hold
	 * this group
	 */
	private void check_mapping(CDevChannel.Config channel)
	{
		// Only DYNAMIC channels are adjusted. mnl is the largest number of available configs, with
		// bit 0 of the standard set, in any one of groups 0 to 3. For example, groups 0b01, 0b11
		// and 0b10 give counts {2,2,0,0} and mnl 2.
		if (channel.mode == CDevChannel.MODE.DYNAMIC )
		{
			// find largest number of band needed for a signle output
			int[] nbl = { 0, 0, 0, 0 };
			int mnl = 0;
			for (int i = 0; i < channel.cfg.Length; ++i)
			{
				DB_DEV_Config db = channel.cfg[i];
				if ( db.Available && (((int)db._Standard) & 1) != 0)
				{
					for ( int j = 0; j < nbl.Length; ++j )
					{
						if ((db.Group & (1 << j ) ) != 0 )
						{
							nbl[ j ]++;
							mnl = nbl[j] > mnl ? nbl[j] : mnl;
						}
					}
				}
			}

			// free_start is the lowest set bit of the map, or 0 when the map is empty; cnt is its
			// number of set bits.
			UInt32 mask = channel.map; Int32 max = 0; UInt32 v = mask;
			for ( max = 0; max < 32; ++max ) { if ((1 << max & v) != 0 ) break; }
			int free_start = max;
			if ( max == 32 ) { free_start = 0; }
			Int32 cnt = 0; v = mask;
			for ( ; v != 0; v = v >> 1 ) { cnt += (Int32)(v & 1); }
			// we need to have N bank available for this group
			// so if not we remap
			Int32 i2 = cnt;
			// Bits are added upward from free_start until the count equals mnl, so map 0b100 with
			// mnl 3 becomes 0b11100. Positions past 31 are replaced by descending values of l.
			if ( cnt < mnl )
			{
				Int32 j2 = free_start;
				Int32 l = 31;
				for ( ; j2 < free_start + 32; ++j2 )
				{
					UInt32 ch2 = (UInt32)(j2 < 32 ? j2 : l);
					channel.map = channel.map | (1U << (Int32)ch2);
					UInt32 v2 = channel.map;
					i2 = 0;
					if ( v2 != 0 ) { do { i2 += (Int32)(v2 & 1); v2 = v2 >> 1;} while ( v2 != 0) ;}
					if ( i2 == mnl ) break;
					l--;
				}
			}

			// remap with lower band to have a better alignment
			if (i2 > mnl)
			{
				for ( max = 31; max >= 0; max-- )
				{
					channel.map = channel.map & ~(uint)(1 << max);
					UInt32 v2 = channel.map;
					i2 = 0;
					if ( v2 != 0 ) { do { i2 += (Int32)(v2 & 1); v2 = v2 >> 1; } while ( v2 != 0) ; }
					if ( i2 == mnl ) { break; }
				}
			}
		}
	}
	public class Data
	{
		/// <summary>
		/// Always allocates two Output slots, left null until CTabDevConfig's constructor fills
		/// them, and a new reference-tab data object.
		/// </summary>
		public Data() 
		{
			this.output = new Output[2];
			this.ref_tp = new CTabRefTp.Data();
		}
		public Panel panel;
		public Output[] output;
		public CTabRefTp.Data ref_tp;
		public HelpTopicEventHandler help_topic;

		public class Output
		{
			public Output( Panel panel ) { this.panel = panel; this.button = null; }
			public Panel panel;
			public Button button;
			public Button legacyIcon;
			/// <summary>
			/// Sets both the panel and the button, so it needs button to be assigned first.
			/// </summary>
			public bool Visible { set { this.panel.Visible = value; this.button.Visible = value; } }
		};
	}
}
