/*
 * Drives one device output tab through three user-band grids and a graph editor. setConfig reads a
 * device and settles the output mask. It fills the alignment, SatCR and channelizer grids through
 * setChannelConfig and keeps the filtered channelizer rows in m_cfg. updateUserband,
 * updateUserbandMapping, remap, map and updateUserbandChecking all read or rewrite those rows and
 * dereference m_cfg without a null check, so setConfig has to run first. The channelizer grid's
 * context menu copies the visible columns as comma-separated text, or hands the rows to the
 * fixed-mode editor.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

public class CTabDevOut
{
	/// <summary>
	/// The three grids are built from the same resource and output index. Only the SatCR and
	/// alignment grids are placed in the given panels here, and only the alignment grid shows its
	/// button panel.
	/// </summary>
	public CTabDevOut(int outputIdx, CResource resource, CTabRefTp refTp, System.Windows.Forms.Panel scrPanel, System.Windows.Forms.Panel allignPanel, System.Windows.Forms.Panel graphPanel)
	{
		this.m_refTp = refTp;
		this.m_data = new UCIIP.UserBandsGrid(resource, outputIdx);
		this.m_allignGrid = new UCIIP.UserBandsGrid(resource, outputIdx);
		this.m_scrGrid = new UCIIP.UserBandsGrid(resource, outputIdx);
		this.m_allignGrid.gridButtonPanel.Visible = true;
		this.m_editor = new CUbEditor(resource, graphPanel);

		scrPanel.Controls.Add(this.m_scrGrid);
		allignPanel.Controls.Add(this.m_allignGrid);

		this.m_en50494 = resource.get(CResource.STRING.STANDARD_50494);
		this.m_en50607 = resource.get(CResource.STRING.STANDARD_50607);
		this.m_en50XXX = resource.get(CResource.STRING.STANDARD_50XXX);

		this.m_blank = resource.get(CResource.ICON.BLANK);
		this.m_tick = resource.get(CResource.ICON.TICK);
		this.m_warning = resource.get(CResource.ICON.WARNING);
		this.m_cross = resource.get(CResource.ICON.CROSS);
		this.m_paste = resource.get(CResource.ICON.PASTE);
		this.m_edit = resource.get(CResource.ICON.TABLE_EDIT);
	}

	public void setConfig(CDevice dev, uint outMask)
	{
		const int MIN_F = 0;
		const int MIN_ID_F = -26;


		bool isAgcVisible = ((dev.AGC != null) && Module1.ADVANCED_MODE);

		//
		//- Set Ubands Sat Changers Alignment -
		//
		bool remap = dev.Config.Remap;


		//
		//- Set Ubands Sat Changers Config -
		//

		this.m_data.setDataSource(null);

		//- Fill ub list data source -
		/******************************/
		this.m_gap = dev.UbGapMin;
		// m_outMask must be set before any setChannelConfig call below, because that method
		// filters rows by testing each row's Group against it. In SHARED output mode the device's
		// group mask replaces the caller's mask.
		this.m_outMask = outMask;

		if (dev.Config.Output == CDevConfig.OUTPUT.SHARED)
		{
			this.m_outMask = (uint)dev.GroupMask;
		}

		//- Allignment -
			this.setChannelConfig(this.m_allignGrid, dev.Channel.Align, false, false, false);
		//- SatCR -
			this.setChannelConfig(this.m_scrGrid, dev.Channel.SatCR, false, false, false);

		//- SatCH -
		CDevChannel.Config config = dev.CurrentChannelConfig;

		//- Fill agc value combo -
		/**************************/
		this.m_data.agc.HeaderText = "Channelizer\u00A0AGC\u00A0Offset";

		// avg starts at MIN_F (0) and adds the DAC attenuation and power threshold that are
		// present, so -10 and -5 give -15 and the header "(average -15 dBm)".
		decimal avg = MIN_F;
		decimal step = 0;
		// extRange is passed unchanged to fillAgcCombo: 4 on BROADCOM, 0 otherwise.
		int extRange = dev.Os == OS.BROADCOM ? 4 : 0;

		if (isAgcVisible)
		{
			//- Channelizer AGC Average -
			bool hasAbsoluteValue = (config.cfg.Length > 0 && dev.AGC != null) ? dev.AGC.hasAbsoluteValues() : false;
			if (dev.DacAttenuation != null) avg += dev.DacAttenuation.Data;
			if (dev.PowerThreshold != null) avg += dev.PowerThreshold.Data;
			if (dev.AGC != null)            step = dev.AGC.getStep();

			// A sum of exactly zero, including when neither value exists, centres the combo on
			// MIN_ID_F (-26) instead and leaves the header without an average.
			if (avg != MIN_F )
			{
				this.m_data.agc.HeaderText += "\n(average "+avg+" dBm"+")";
				this.m_data.fillAgcCombo(avg,step,extRange,hasAbsoluteValue);
			}
			else
			{
				this.m_data.fillAgcCombo(MIN_ID_F,step,extRange,hasAbsoluteValue);
			}
		}

		//- Channelizer Config -
		/*********************/
		DB_DEV_Config[] cfg = this.setChannelConfig(this.m_data, dev.CurrentChannelConfig, remap, isAgcVisible, dev.Config.isWideBand());

		// m_cfg has to hold the new rows before updateUserband runs. That method also reads
		// remap.Visible, which the setChannelConfig call above has just set.
		this.m_cfg = cfg;
		this.updateUserband();

		// The remap column is visible only when the config carries the standard flag and remap is
		// on. The mapping then replaces the _Index values that updateUserband assigned.
		if (this.m_data.remap.Visible)
		{
			this.updateUserbandMapping(config.map);
		}

		//- editor -
		this.m_editor.setConfig(config.mode,cfg,this.m_gap);

		//- context menu -
		/*****************/
		CContextMenu.Item[] menu = new CContextMenu.Item[]
		{
			new CContextMenu.Item(this.m_paste, "Copy to clipboard", new EventHandler(this.onContextMenuCopy)),
			new CContextMenu.Item(this.m_edit, "Edit configuration", new EventHandler(this.onContextMenuEdit))
		};

		// The Edit entry loses its handler in dynamic mode or when no row passed the filter. The
		// previous strip is disposed before being replaced, because setConfig runs again for each
		// new device.
		if (config.mode == CDevChannel.MODE.DYNAMIC || cfg.Length == 0) menu[1].Handler = null;
		if (this.m_data.grid.ContextMenuStrip != null) this.m_data.grid.ContextMenuStrip.Dispose();
		this.m_data.grid.ContextMenuStrip = new CContextMenu(menu);

		//- Hover tips Range -
		/***********************/
		CRange rangeShv = dev.Range;
		string tipFreq  = Module1.Range("Intermediate Frequency",rangeShv.OutFreqMin,rangeShv.OutFreqMax);
		string tipBw    = Module1.Range("Bandwidth",rangeShv.BandwidthMin,rangeShv.BandwidthMax);
		string tipTrans = Module1.Range("Frequency",rangeShv.TransponderMin,rangeShv.TransponderMax);
		string tipAgc   = null;

		if (isAgcVisible)
		{
			decimal negTilt = dev.AGC.getNegativeTilt();
			decimal posTilt = dev.AGC.getPositiveTilt();
			const string angleUnit = " dBm";

			tipAgc = "AGC Boost (from " + negTilt + angleUnit + " to " + posTilt + angleUnit + ")";
		}

		// Every row gets the same range tips. The AGC tip is applied only when that column can
		// show.
		for(int i=0; i<this.m_data.grid.RowCount; i++)
		{
			this.m_data.grid[this.m_data.frequency.Index,i].ToolTipText = tipFreq;
			this.m_data.grid[this.m_data.bandwidth.Index,i].ToolTipText = tipBw;
			this.m_data.grid[this.m_data.transponder.Index,i].ToolTipText = tipTrans;

			if (isAgcVisible)
			{
				this.m_data.grid[this.m_data.agc.Index,i].ToolTipText = tipAgc;
			}
		}
	}

	/// <summary>
	/// Shows or hides the grid columns from the config's flag bits, keeps only available rows whose
	/// Group shares a bit with m_outMask, and binds them to the grid. It returns the kept rows so
	/// that setConfig can store them.
	/// </summary>
	public DB_DEV_Config[] setChannelConfig(UCIIP.UserBandsGrid grid, CDevChannel.Config config, bool remapCol, bool agcCol, bool satSel)
	{
		DB_DEV_Config[] c = config.cfg;
		DB_DEV_Config[] h = null;

		//- char head visibility according to os config -
		//------------------------------
		grid.channelizer.Visible = true;

		bool standard = ((int)config.flag & CDevChannel.Config.FLAG_STANDARD) != 0;
		grid.standard.Visible = standard;
		grid.en50494.Visible = standard;
		// en50607 and remap share one slot: with remapCol on, the remap column shows instead of
		// en50607.
		grid.en50607.Visible = standard && !remapCol;
		grid.remap.Visible = standard && remapCol;

		bool bFreqInfoVis = ((int)config.flag & CDevChannel.Config.FLAG_FREQ) != 0;
		bool bTransInfoVis = ((int)config.flag & CDevChannel.Config.FLAG_TRANSPONDER) != 0;
		bool bPosiInfoVis = ((int)config.flag & CDevChannel.Config.FLAG_POSITION) != 0;
		bool bPoltInfoVis = ((int)config.flag & CDevChannel.Config.FLAG_POLARIZATION) != 0;
		bool bBwInfoVis = ((int)config.flag & CDevChannel.Config.FLAG_BW) != 0;
		bool bPowrInfoVis = ((int)config.flag & CDevChannel.Config.FLAG_POWER) != 0;
		bool bAgcInfoVis = ((int)config.flag & CDevChannel.Config.FLAG_AGC) != 0;
		bool bPinInfoVis = ((int)config.flag & CDevChannel.Config.FLAG_PIN) != 0;
		

		grid.frequency.Visible = bFreqInfoVis;
		grid.transponder.Visible = bTransInfoVis;
		// Position also needs satSel, which setConfig takes from the device's wide-band setting.
		grid.position.Visible = bPosiInfoVis && satSel;
		grid.polarization.Visible = bPoltInfoVis;
		grid.bandwidth.Visible = bBwInfoVis;
		grid.power.Visible = bPowrInfoVis;
		grid.agc.Visible = bAgcInfoVis && agcCol;
		grid.pin.Visible = bPinInfoVis;
		grid.@checked.Visible = true;

		//- Output filtering -
		//--------------------
		h = new DB_DEV_Config[c.Length];
		// j counts kept rows. h is sized for all rows and trimmed afterwards, so 5 rows with 3
		// passing give length 3, and an empty config gives an empty array.
		int j = 0;

		for(int i=0; i<c.Length; i++)
		{
			DB_DEV_Config cfg = c[i];

			// A row with Group 0b10 under mask 0b01 is dropped, because the AND is zero.
			if (cfg.Available && (cfg.Group & (int)this.m_outMask) != 0)
			{
				cfg.Checked = this.m_blank;

				h[j] = config.cfg[i];
				j++;
			}
		}

		Array.Resize(ref h, j);

		if (config.mode == CDevChannel.MODE.SCR)
		{
			// SCR mode shows en50607 relabelled as "Userband" even when the standard flag is
			// clear, and numbers the kept rows before they are bound.
			grid.en50607.Visible = true;
			grid.en50607.HeaderText = "Userband";
			this.updateScrUserbands(h);
		}

		grid.setDataSource(h);

		return h;
	}

	/// <summary>
	/// Compares cfg with == against each row of m_cfg. It returns false when no configuration has
	/// been set.
	/// </summary>
	public bool hold(DB_DEV_Config cfg)
	{
		DB_DEV_Config[] w = this.m_cfg;

		if (w != null)
		{
			for (int i=0, j = w.Length; i<j; i++)
			{
				if (w[i] == cfg)
				{
					return true;
				}
			}
		}

		return false;
	}

	//- remap a user band (user edit) -
	public void remap(DB_DEV_Config cfg, int index)
	{
		// Gives the edited row the new _Index, then walks forward and backward from it so that
		// rows with bit 0 of _Standard stay strictly increasing. Example: indices 0, 1, 2 with row
		// 0 set to 2 give 2, 3, 4 in the forward pass, and the backward pass leaves them
		// unchanged. Rows without bit 0 are skipped and do not affect q or p.
		DB_DEV_Config[] cw = this.m_cfg;
		int n = -1;

		for (int k=0; k<cw.Length; ++k)
		{
			DB_DEV_Config u = cw[k];
			if(u == cfg)
			{
				u._Index = index;
				n = k;
			}
		}

		// q starts one below the new index, so the edited row, which is visited first, is not
		// moved.
		int q = index - 1;

		for (int u=n, o = cw.Length; u<o; ++u)
		{
			DB_DEV_Config f = cw[u];
			if(((int)f._Standard & 1) != 0) {
				if (q >= f._Index) {
					f._Index = q + 1;
				}
				q = cw[u]._Index;
			}
		}

		int p = index + 1;

		for(int u=n; u>=0; --u)
		{
			DB_DEV_Config f = cw[u];
			if(((int)f._Standard & 1) != 0) {
				if (p <= f._Index) {
					f._Index = p - 1;
				}
				p = cw[u]._Index;
			}
		}
	}

	//- Build Bitmaks - 
	public uint map()
	{
		// Sets one bit at _Index for each row with bit 0 of _Standard, so indices 2, 3, 4 give
		// 0x1C. Rows sharing an index produce a single bit.
		uint q = 0;

		DB_DEV_Config[] axecfg = this.m_cfg;
		for(int nr=axecfg.Length, i=0; i<nr; i++)
		{
			DB_DEV_Config u = axecfg[i];

			if(((int)u._Standard & 1) != 0)
			{
				q |= (1u << u._Index);
			}
		}

		return q;
	}

	public uint grpMask()
	{
		return this.m_outMask;
	}

	public void fillAgcCombo(decimal average, decimal step, int extRange, bool absoluteValues)
	{
		this.m_data.fillAgcCombo(average, step, extRange, absoluteValues);
	}

	public void updateUserband()
	{
		DB_DEV_Config[] cfg = this.m_cfg;
		int j = 0;
		int k = 0;
		string uEN50494;
		string uEN50607;

		// When the remap column is visible, k never increments, so every _Index stays 0 until
		// updateUserbandMapping assigns the real values.
		bool isMappingHidden = !this.m_data.remap.Visible;

		// Example: _Standard values 3, 2, 1 give EN50494 labels "UB 1", "UB 2", "" and EN50607
		// labels "UB 1", "", "UB 2", with _Index 0, 1, 1. _Index is stored before k increments, so
		// it is the zero-based number of the row's own label.
		for (int i = 0, nr = cfg.Length; i<nr; i++)
		{
			if (((int)cfg[i]._Standard & 2) != 0)
			{
				uEN50494 = "UB " + (++j);
			}
			else
			{
				uEN50494 = "";
			}

			this.m_cfg[i].EN50494 = uEN50494;
			this.m_cfg[i]._Index = k;

			if (isMappingHidden)
			{	
				if (((int)this.m_cfg[i]._Standard & 1) != 0)
				{
					uEN50607 = "UB " + (++k);
				}
				else
				{
					uEN50607 = "";
				}

				this.m_cfg[i].EN50607 = uEN50607;
			}

			// Resets each check icon to blank, so results from an earlier check no longer show.
			this.m_cfg[i].Checked = this.m_blank;
		}

		// The labels were changed on the row objects, not through the grid, so the columns are
		// invalidated to repaint.
		this.m_data.grid.InvalidateColumn(this.m_data.en50494.Index);

		if (isMappingHidden)
		{
			this.m_data.grid.InvalidateColumn(this.m_data.en50607.Index);
		}
	}

	//- Loop for user bands -
	public void updateUserbandMapping(uint mask)
	{
		DataGridViewCell cell;
		int idx;
		DataTable dt;
		DataRow dr;

		//- Count mask and align config -
		int prev = 0;
		// prev counts the set bits of mask, so 0b1011 gives 3.
		uint rest = mask;

		if (mask != 0)
		{
			do
			{
				prev += (int)(rest & 1);
				rest >>= 1;
			}
			while (rest != 0);
		}

		//------------------

		int ub = 1;

		// Rows with bit 0 of _Standard take the lowest set bit still left in mask, so mask 0b1010
		// gives the first such row 1 and the next 3. Each combo lists 32 - prev + 1 entries
		// starting at "UB ub" with ID ub-1. With prev 3, the first row gets UB 1 to UB 30 and the
		// second UB 2 to UB 31.
		for (int k = 0; k < this.m_cfg.Length; k++)
		{
			cell = this.m_data.grid[this.m_data.remap.Index,k];

			// Only cells that really are combo cells are rebuilt; other cells are left as they
			// are.
			if (cell.GetType() == typeof(DataGridViewComboBoxCell))
			{
				dt = new DataTable("dtRemap");
				dt.Columns.Add("ID", typeof(int));
				dt.Columns.Add("Name", typeof(string));
				DB_DEV_Config cfg = this.m_cfg[k];

				if (((int)cfg._Standard & 1) != 0)
				{
					for (idx=0; idx<32; idx++)
					{
						if (((1 << idx) & (int)mask) != 0) break;
					}

					// index becomes -1 when mask has no set bit left.
					int index = idx < 32 ? idx : -1;
					cfg._Index = index;

					mask &= ~(1u << index);

					int end = (32 - prev);

					if (end >= 0)
					{
						for (int i=ub,n= (end+1);n>0;++i,--n)
						{
							dr = dt.NewRow();
							dr["ID"] = (i - 1);
							string name = "UB " + i;
							dr["Name"] = name;
							dt.Rows.Add(dr);
						}
					}

					ub++;
				}
				else
				{
					// Other rows get a single blank entry holding their current Index, so the
					// combo still has a value to bind to.
					dr = dt.NewRow();
					dr["ID"] = this.m_cfg[k].Index;
					dr["Name"] = "";
					dt.Rows.Add(dr);
				}

				DataGridViewComboBoxCell combo = (DataGridViewComboBoxCell)cell;
				combo.DisplayMember = "Name";
				combo.ValueMember = "ID";
				combo.DataSource = dt;
			}
		}

		this.m_data.grid.InvalidateColumn(this.m_data.remap.Index);
	}

	public void updateUserbandChecking()
	{
		// Errors take precedence over warnings, and the message becomes the cell tooltip. A row
		// with neither gets the tick and no tooltip.
		for (int i = 0; i<this.m_cfg.Length; ++i)
		{
			Image image = null;
			string tip = null;
			image = this.m_tick;

			if (this.m_cfg[i].Errors != null)
			{
				tip = this.m_cfg[i].Errors;
				image = this.m_cross;
			}
			else if (this.m_cfg[i].Warnings != null)
			{
				tip = this.m_cfg[i].Warnings;
				image = this.m_warning;
			}

			this.m_cfg[i].Checked = image;
			this.m_data.grid[this.m_data.@checked.Index,i].ToolTipText = tip;
		}

		this.m_data.grid.InvalidateColumn(this.m_data.@checked.Index);
	}

	/// <summary>
	/// Each call starts again from the same constant. Each row, in order, takes the lowest set bit
	/// still left, and its _Index becomes that bit position minus one, so its label "UB n" shows
	/// the bit position itself.
	/// </summary>
	public void updateScrUserbands(DB_DEV_Config[] cfg)
	{
		int idx;
		uint val = 134203912u;

		for (int i=0,nr=cfg.Length; i<nr; i++)
		{
			for (idx=0; idx<32; idx++)
			{
				if (((1 << idx) & (int)val) != 0) break;
			}

			int index = idx < 32 ? idx : -1;
			val &= ~(1u << index);

			index -= 1;

			cfg[i]._Index = index;

			string codeEN = "UB "+(index+1);
			cfg[i].EN50607 = codeEN;
		}
	}

	/// <summary>
	/// Maps the row's standard to its resource text and returns null for any other value, which the
	/// copy handler appends as an empty field.
	/// </summary>
	private string standard(STANDARD standard)
	{
		if (standard == STANDARD.EN50494)
		{
			return this.m_en50494;
		}
		else if (standard == STANDARD.EN50607)
		{
			return this.m_en50607;
		}
		else if (standard == STANDARD.EN50XXX)
		{
			return this.m_en50XXX;
		}

		return null;
	}

	public UCIIP.UserBandsGrid m_data;
	public UCIIP.UserBandsGrid m_allignGrid;
	public UCIIP.UserBandsGrid m_scrGrid;
	private uint m_outMask;
	private Image m_blank;
	private Image m_tick;
	private Image m_warning;
	private Image m_cross;
	private Image m_paste;
	private Image m_edit;
	private string m_en50494;
	private string m_en50607;
	private string m_en50XXX;
	/// <summary>
	/// The rows currently bound to m_data. They are shared by every update method and by both
	/// context-menu handlers.
	/// </summary>
	private DB_DEV_Config[] m_cfg;
	/// <summary>
	/// The device's minimum user-band gap, passed on to both editors.
	/// </summary>
	private int m_gap;
	private CUbEditor m_editor;
	private CTabRefTp m_refTp;

	/// <summary>
	/// Builds one header line and one line per row from the visible columns in grid order, leaving
	/// out the check column. "[MHz]" is appended to the frequency, transponder and bandwidth
	/// headers. Nothing is copied when no configuration is set.
	/// </summary>
	private void onContextMenuCopy(object sender, System.EventArgs e)
	{
		DB_DEV_Config[] cfg = this.m_cfg;

		if (cfg != null)
		{
			bool sep = true;
			string data = null;

			//- Header -
			for (int col = 0; col < this.m_data.grid.ColumnCount; ++col)
			{
				if (this.m_data.grid.Columns[col].Visible)
				{
					if (col != this.m_data.@checked.Index)
					{
						// sep stays true until the first field of a line is written, so no line
						// starts with a comma.
						if (!sep) data += ",";
						data += this.m_data.grid.Columns[col].HeaderText;

						if (col == this.m_data.frequency.Index || col == this.m_data.transponder.Index || col == this.m_data.bandwidth.Index)
						{
							data += " [MHz]";
						}

						sep = false;
					}
				}
			}

			data += "\n";

			//- Value -
			for (int row = 0; row < cfg.Length; ++row)
			{
				sep = true;

				for (int col = 0; col < this.m_data.grid.ColumnCount; ++col)
				{
					if (this.m_data.grid.Columns[col].Visible)
					{
						if (col != this.m_data.@checked.Index)
						{
							if (!sep) data += ",";

							// The remap column shows "UB Index+1" only for rows with bit 0 of
							// Standard. For other rows no branch matches and the field is left
							// empty.
							if (col == this.m_data.remap.Index && ((int)this.m_cfg[row].Standard & 1) != 0)
							{
								data += "UB " + (this.m_cfg[row].Index+1);
							}
							else if (col == this.m_data.channelizer.Index)
							{
								data += this.m_cfg[row].Channelizer;
							}
							else if (col == this.m_data.standard.Index)
							{
								data += this.standard(this.m_cfg[row].Standard);
							}
							else if (col == this.m_data.en50494.Index)
							{
								data += this.m_cfg[row].EN50494;
							}
							else if (col == this.m_data.en50607.Index)
							{
								data += this.m_cfg[row].EN50607;
							}
							else if (col == this.m_data.frequency.Index)
							{
								decimal freq = this.m_cfg[row].Frequency;
								data += freq;
							}
							else if (col == this.m_data.transponder.Index)
							{
								decimal trans = this.m_cfg[row].Transponder;
								data += trans;
							}
							else if (col == this.m_data.position.Index)
							{
								data += ((POSITION)this.m_cfg[row].Position).ToString();
							}
							else if (col == this.m_data.polarization.Index)
							{
								data += ((POLARIZATION)this.m_cfg[row].Polarization).ToString();
							}
							else if (col == this.m_data.bandwidth.Index)
							{
								data += this.m_cfg[row].Bandwidth;
							}
							else if (col == this.m_data.power.Index)
							{
								data += this.m_cfg[row].Power;
							}
							else if (col == this.m_data.agc.Index)
							{
								decimal agc = this.m_cfg[row].AGC;
								data += agc;
							}
							else if (col == this.m_data.pin.Index)
							{
								data += this.m_cfg[row].Pin;
							}

							sep = false;
						}
					}
				}

				data += "\n";
			}

			// Passing true asks the clipboard to keep the text after the application exits.
			System.Windows.Forms.Clipboard.SetDataObject(data, true);
		}
	}

	private void onContextMenuEdit(object sender, System.EventArgs e)
	{
		// Opens the reference editor in FIXED mode with the current rows and gap. The editor shows
		// positions only when the grid does.
		this.m_refTp.setConfig(CDevChannel.MODE.FIXED, this.m_cfg, this.m_gap, this.m_data.position.Visible);
		this.m_refTp.Visible = true;
	}
}
