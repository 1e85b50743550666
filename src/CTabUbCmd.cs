/*
 * Drives a WinForms tab that edits UB settings for the EN50494 and EN50607 standards in a
 * DataGridView, and reaches a device only by raising Request with chains of CFilter frames. Two
 * pools of DB_UB_Config rows (8 and 32) are built once and wired to change events. The grid is
 * bound to the array for the chosen standard, which is either a pool or, after a device load, a
 * subset of pool objects. Button clicks and the grid's Apply/Off columns build requests, the three
 * query frames return bit masks that onAnswer turns into icons, and an edit on a selected row is
 * copied to every selected row.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using Utils;

public class CTabUbCmd
{
	/// <summary>
	/// The constructor or the event handlers dereference every control and column here, so the
	/// owner must fill them all before creating CTabUbCmd.
	/// </summary>
	public class Data
	{
		public Panel panel;
		public DataGridView grid;

		public CheckedListBox standard;
		public CheckedListBox oscillator;

		public Button read;
		public Button load;
		public Button reset;

		public DataGridViewCheckBoxColumn selected;
		public DataGridViewTextBoxColumn ub;
		public DataGridViewImageColumn available;
		public DataGridViewImageColumn used;
		public DataGridViewImageColumn locked;
		public DataGridViewTextBoxColumn frequency;
		public DataGridViewTextBoxColumn transponder;
		public DataGridViewComboBoxColumn polarization;
		public DataGridViewComboBoxColumn position;
		public DataGridViewComboBoxColumn pin;
		public DataGridViewButtonColumn switchOn;
		public DataGridViewButtonColumn switchOff;
	}

	/// <summary>
	/// Each raise checks for null, so with no subscriber a built request is simply dropped.
	/// </summary>
	public event RequestEventHandler Request;

	private Data m_data;

	private Image m_blank;
	private Image m_tick;
	private Image m_cross;
	private Image m_lock;
	private Image m_unlock;

	private STANDARD m_standard;
	/// <summary>
	/// The init pools hold the only DB_UB_Config objects this class creates; m_cfg_I and m_cfg_II
	/// are either those pools or trimmed arrays of the same objects, and m_cfg_in_use is whichever
	/// one is bound to the grid.
	/// </summary>
	private DB_UB_Config[] m_cfg_init_I;
	private DB_UB_Config[] m_cfg_init_II;
	private DB_UB_Config[] m_cfg_I;
	private DB_UB_Config[] m_cfg_II;
	private DB_UB_Config[] m_cfg_in_use;

	private CFHRadioListBox<LO> m_oscillator;
	private CRange m_range;

	private CFrameUbAvail m_frame_ub_available;
	private CFrameUbInUse m_frame_ub_used;
	private CFrameUbPin m_frame_ub_protected;

	public CTabUbCmd(CResource resource, Data data)
	{
		m_data = data;

		m_blank = resource.get(CResource.ICON.BLANK);
		m_tick = resource.get(CResource.ICON.TICK);
		m_cross = resource.get(CResource.ICON.CROSS);
		m_lock = resource.get(CResource.ICON.LOCK);
		m_unlock = resource.get(CResource.ICON.UNLOCK);

		// Standard selection
		new CFHRadioListBox<STANDARD>(m_data.standard, new STANDARD[] { STANDARD.EN50494, STANDARD.EN50607 }, 1).SelectedIndexChanged += OnStandardChanged;

		// LNB Oscillator selection
		LO[] osc = new LO[]
		{
			new LO(9750, 10600),
			new LO(10400, 10400),
			new LO(10750, 10750)
		};

		m_oscillator = new CFHRadioListBox<LO>(m_data.oscillator, osc, 0);
		m_oscillator.SelectedIndexChanged += OnOscillatorChanged;

		// m_range must exist before the pools are built below, because init calls reset, which
		// reads it; it starts from oscillator index 0, the radio list's initial selection.
		m_range = new CRange(CBand.Ku(), m_oscillator[m_oscillator.SelectedIndex]);

		// Read UBs from connected device
		m_data.read.Text = "Read UBs from Device";
		m_data.read.Click += new EventHandler(onClick);

		// Load DB from connected device
		m_data.load.Text = "Load from Device";
		m_data.load.Click += new EventHandler(onClick);

		// Reset device button
		m_data.reset.Text = "Reset";
		m_data.reset.Click += new EventHandler(onClick);

		// Selected checkbox on header
		var hc = new DatagridViewCheckBoxHeaderCell();
		// Ticking the header sets Selected on every row of both pools, not just the visible array.
		hc.CheckedChanged += OnCheckedHeaderChanged;
		m_data.selected.HeaderCell = hc;

		m_data.position.ValueType = typeof(POSITION);
		m_data.position.DataSource = Enum.GetValues(typeof(POSITION));

		m_data.polarization.ValueType = typeof(POLARIZATION);
		m_data.polarization.DataSource = Enum.GetValues(typeof(POLARIZATION));

		DataTable dtPin = new DataTable("dtPin");
		dtPin.Columns.Add("ID", typeof(int));
		dtPin.Columns.Add("Name", typeof(string));

		DataRow row;

		// ID 256 is listed first as "None", followed by 0 to 255; reset stores 0x100, which is
		// 256, so a fresh row shows "None".
		row = dtPin.NewRow(); row["ID"] = 256; row["Name"] = "None"; dtPin.Rows.Add(row);
		for (int i = 0; i <= 255; i++)
		{
			row = dtPin.NewRow(); row["ID"] = i; row["Name"] = i.ToString(); dtPin.Rows.Add(row);
		}
		m_data.pin.DataSource = dtPin;
		m_data.pin.DisplayMember = "Name";
		m_data.pin.ValueMember = "ID";

		// Initial DB allocations
		DB_UB_Config[] cfg1 = new DB_UB_Config[8];
		// Each row gets the label "UB " plus index+1, so index 0 reads "UB 1" and index 31 reads
		// "UB 32".
		m_cfg_init_I = cfg1;
		for (int i = 0; i < m_cfg_init_I.Length; i++)
		{
			m_cfg_init_I[i] = init(new DB_UB_Config(), i, STANDARD.EN50494);
		}

		DB_UB_Config[] cfg2 = new DB_UB_Config[32];
		m_cfg_init_II = cfg2;
		for (int i = 0; i < m_cfg_init_II.Length; i++)
		{
			m_cfg_init_II[i] = init(new DB_UB_Config(), i, STANDARD.EN50607);
		}

		// Until a device load, each standard shows its complete pool.
		m_cfg_I = m_cfg_init_I;
		m_cfg_II = m_cfg_init_II;

		// Events subscription
		m_data.grid.CellFormatting += onCellFormatting;
		m_data.grid.CellContentClick += onCellContentClick;
		m_data.grid.CurrentCellDirtyStateChanged += onCurrentCellDirtyStateChanged;
		m_data.grid.DataError += onDataError;

		m_frame_ub_available = new CFrameUbAvail();
		m_frame_ub_available.Answer += onAnswer;

		m_frame_ub_used = new CFrameUbInUse();
		m_frame_ub_used.Answer += onAnswer;

		m_frame_ub_protected = new CFrameUbPin();
		m_frame_ub_protected.Answer += onAnswer;

		// The three query frames are linked through Next, so a request that starts at
		// m_frame_ub_available carries all three in turn.
		m_frame_ub_available.Next = m_frame_ub_used;
		m_frame_ub_used.Next = m_frame_ub_protected;

		// Binds the grid to the EN50607 pool, which matches the radio list's initial index 1.
		OnStandardChanged(STANDARD.EN50607);
	}

	/// <summary>
	/// Tooltips are set per cell, so they are rewritten for whatever rows the grid holds now.
	/// </summary>
	public void onTabVisibleChanged(bool visible)
	{
		m_data.panel.Visible = visible;
		setToolTip(m_range);
	}

	/// <summary>
	/// The grid-bound array; switch clicks and multi-row edits work only on it.
	/// </summary>
	private DB_UB_Config[] Current
	{
		get { return m_cfg_in_use; }
		set { m_cfg_in_use = value; }
	}

	/// <summary>
	/// Subscribing here, once per pool object, keeps the handlers attached when device loads later
	/// reuse these objects in trimmed arrays.
	/// </summary>
	private DB_UB_Config init(DB_UB_Config cfg, int index, STANDARD standard)
	{
		cfg.standard = standard;
		cfg.UB = "UB " + (index + 1);
		cfg.ub = index;
		reset(cfg);

		cfg.FrequencyChanged += OnFrequencyChanged;
		cfg.TransponderChanged += OnTransponderChanged;
		cfg.PositionChanged += OnPositionChanged;
		cfg.PolarizationChanged += OnPolarizationChanged;
		cfg.PinChanged += OnPinChanged;
		return cfg;
	}

	/// <summary>
	/// Frequency and transponder are whatever m_range gives for an input of 0, truncated by the int
	/// cast, so the starting values follow the current range.
	/// </summary>
	private void reset(DB_UB_Config cfg)
	{
		int index = 0;
		cfg.Available = m_blank;
		cfg.Used = m_blank;
		cfg.Protected = m_blank;
		decimal frequency = (int)m_range.getFrequency((decimal)index);
		cfg.frequency = frequency;
		decimal transponder = (int)m_range.getTransponder((decimal)index);
		cfg.transponder = transponder;
		cfg.polarization = POLARIZATION.VERTICAL;
		cfg.position = POSITION.A;
		cfg.pin = 0x100;
	}

	/// <summary>
	/// Committing at once makes a combo box choice reach the bound object immediately instead of
	/// only when the cell loses focus.
	/// </summary>
	private void onCurrentCellDirtyStateChanged(object sender, EventArgs e)
	{
		if (m_data.grid.CurrentCell != null
			&& m_data.grid.IsCurrentCellDirty
			&& m_data.grid.CurrentCell.GetType() == typeof(DataGridViewComboBoxCell))
		m_data.grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
	}

	/// <summary>
	/// With this handler attached, the grid logs bad cell values to the console instead of showing
	/// its default error dialog.
	/// </summary>
	private void onDataError(object sender, DataGridViewDataErrorEventArgs e)
	{
		Console.WriteLine("{0}: column({1}) row({2})", (this.m_data.grid.Name), e.ColumnIndex, e.RowIndex);
	}

	/// <summary>
	/// The button columns carry no bound text, so their labels are supplied while painting.
	/// </summary>
	private void onCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
	{
		int ix = e.RowIndex;

		if(0 <= ix && ix < m_data.grid.Rows.Count)
		{
			if (e.ColumnIndex == m_data.switchOn.Index) e.Value = "Apply";
			else if (e.ColumnIndex == m_data.switchOff.Index) e.Value = "Off";
		}
	}

	/// <summary>
	/// Apply sends the current range's LO with each frame, while Off sends null.
	/// </summary>
	private void onCellContentClick(object sender, DataGridViewCellEventArgs e)
	{
		LO lo = (e.ColumnIndex == m_data.switchOn.Index) ? m_range.Lo : null;
		DB_UB_Config[] current = Current;

		if (e.ColumnIndex == m_data.switchOn.Index || e.ColumnIndex == m_data.switchOff.Index)
		{
			// The row check also drops header clicks, whose RowIndex is -1.
			if (0 <= e.RowIndex && e.RowIndex < current.Length)
			{
				// Chain one filter per affected UB, then query the device state
				CFilter head = new CFilter();
				CFilter tail = head;
				for (int i = 0; i < current.Length; i++)
				{
					if (i == e.RowIndex || (current[e.RowIndex].Selected && current[i].Selected))
					{
						tail.Next = CShell.userBandFrame(current[i], lo);
						if (tail.Next != null) tail = tail.Next;
					}
				}
				tail.Next = m_frame_ub_available;

				var request = new CRequest(head.Next);
				if (Request != null) Request(this, request);
			}
		}
	}

	private void onClick(object sender, EventArgs e)
	{
		CTabUbCmd.Data data = this.m_data;

		// Only the EN50607 rows are blanked, as only that standard shows the status columns; the
		// three query frames then refill them.
		if (sender == data.read)
		{
			for (int i = 0; i < m_cfg_II.Length; i++)
			{
				m_cfg_II[i].Available = m_blank;
				m_cfg_II[i].Used = m_blank;
				m_cfg_II[i].Protected = m_blank;
			}
			m_data.grid.InvalidateColumn(m_data.available.Index);
			m_data.grid.InvalidateColumn(m_data.used.Index);
			m_data.grid.InvalidateColumn(m_data.locked.Index);

			CRequest request = new CRequest(m_frame_ub_available);
			if (Request != null) Request(this, request);
		}
		else if (sender == data.load)
		{
			// The outcome arrives later through Done rather than through the returned request.
			CRequest request = new CRequest(CRequest.TYPE.DEVICE_LOAD);
			request.Done = onDeviceLoaded;
			if (Request != null) Request(this, request);
		}
		else if (sender == data.reset)
		{
			CRequest request = new CRequest(CRequest.TYPE.DEVICE_RESET);
			if (Request != null) Request(this, request);
		}
	}

	/// <summary>
	/// Bit i of Mask maps to pool row i: a mask of 0x5 ticks rows 0 and 2 and crosses all others.
	/// The refresh is marshalled to the grid's thread.
	/// </summary>
	private void onAnswer(object sender, byte[] answer)
	{
		if (sender == m_frame_ub_available)
		{
			for (int i = 0; i < m_cfg_init_II.Length; i++) m_cfg_init_II[i].Available = ((m_frame_ub_available.Mask & (1 << i)) != 0) ? m_tick : m_cross;
			refreshDataGridView(new RefreshGrid(m_data.available.Index));
		}
		else if (sender == m_frame_ub_used)
		{
			for (int i = 0; i < m_cfg_init_II.Length; i++) m_cfg_init_II[i].Used = ((m_frame_ub_used.Mask & (1 << i)) != 0) ? m_tick : m_cross;
			refreshDataGridView(new RefreshGrid(m_data.used.Index));
		}
		else if (sender == m_frame_ub_protected)
		{
			for (int i = 0; i < m_cfg_init_II.Length; i++) m_cfg_init_II[i].Protected = ((m_frame_ub_protected.Mask & (1 << i)) != 0) ? m_lock : m_unlock;
			refreshDataGridView(new RefreshGrid(m_data.locked.Index));
		}
	}

	private void onDeviceLoaded(CRequest req)
	{
		// Done may run off the UI thread, so the method re-runs itself on the grid's thread before
		// touching any controls.
		if (this.m_data.grid.InvokeRequired)
		{
			this.m_data.grid.Invoke(new Action<CRequest>(onDeviceLoaded), req);
		}
		else
		{
			DB_UB_Config[] cfgNew_I = null;
			DB_UB_Config[] cfgNew_II = null;

			// Both standards return to their full pools with reset values before the probe result
			// is examined, so an error below still leaves a consistent grid.
			m_cfg_I = m_cfg_init_I;
			m_cfg_II = m_cfg_init_II;

			for (int i = 0; i < m_cfg_init_I.Length; i++) reset(m_cfg_init_I[i]);
			for (int i = 0; i < m_cfg_init_II.Length; i++) reset(m_cfg_init_II[i]);

			var result = req.Probe;

			// A missing probe or an empty device list falls through to "Operation failed".
			if(result != null)
			{
				var devices = result.Devices;

				if (devices != null && 0 < devices.Length)
				{
					// The oscillator whose LO is == to the first device's LO is selected; if none
					// matches, the selection is kept.
					LO lo = devices[0].Range.Lo;

					for (int i = 0; i < m_oscillator.Count; ++i) if (m_oscillator[i] == lo)
						{ m_oscillator.SelectedIndex = i; break; }

					var cfg = result.Devices[0].CurrentChannelConfig;

					// A zero group or a non-dynamic mode shows an error but keeps the full pools,
					// which are still rebound and read below.
					if (result.Group == 0)
					{
						Module1.showError("The device is running a firmware that is not supporting this feature\n");
					}
					else if (cfg.mode != CDevChannel.MODE.DYNAMIC)
					{
						Module1.showError("The device is configured in Static Mode.\nThe User Band requests will be ignored");
					}
					else
					{
						cfgNew_I = new DB_UB_Config[m_cfg_init_I.Length];
						cfgNew_II = new DB_UB_Config[m_cfg_init_II.Length];

						uint dev_ub_map = cfg.map;
						// A map of 0 becomes -1, every bit set, so EN50607 entries take pool rows
						// 0, 1, 2 in order. With a map of 0x14, the first entry takes row 2, the
						// second row 4, and any further one finds no bit and is skipped; each used
						// bit is cleared at the assignment below.
						int procMap = ((dev_ub_map == 0) ? -1 : (int)dev_ub_map);
						int positionWithinCfgI = 0;
						int positionWithinCfgII = 0;
						for (int ix = 0; ix < cfg.cfg.Length; ix++)
						{
							DB_DEV_Config db_dev = cfg.cfg[ix];
							if ((db_dev.Group & result.Group) != 0)
							{
								// One device entry can fill a row for both standards when both
								// bits are set in Standard.
								if ((db_dev.Standard & STANDARD.EN50494) != 0)
								{
									// EN50494 entries take pool rows in order, and any beyond the
									// eighth are ignored.
									if (positionWithinCfgI < cfgNew_I.Length)
									{
										cfgNew_I[positionWithinCfgI] = m_cfg_init_I[positionWithinCfgI]; // inherits UB, standard, ub
										cfgNew_I[positionWithinCfgI].Frequency = cfg.cfg[ix].Frequency;
										cfgNew_I[positionWithinCfgI].Pin = cfg.cfg[ix].Pin;
										// position and polarization is not provided by the device for this standard
										positionWithinCfgI++;
									}
								}
								if ((cfg.cfg[ix].Standard & STANDARD.EN50607) != 0)
								{
									int scan = -1; // index
									for (int mask = 0; mask < 32; mask++)
									{
										if ((1 << mask & procMap) != 0) { scan = mask; break; }
									}
									if (0 <= scan)
									{
										if (scan < m_cfg_init_II.Length)
										{
											cfgNew_II[positionWithinCfgII] = m_cfg_init_II[scan]; // inherits UB, standard, ub
											cfgNew_II[positionWithinCfgII].Pin = cfg.cfg[ix].Pin;
											// position and polarization is not provided by the device for this standard
											procMap &= ~(1 << scan);
											positionWithinCfgII++;
										}
									}
								}
							}
						}
						// The arrays are trimmed to the rows actually filled, possibly to zero.
						Array.Resize<DB_UB_Config>(ref cfgNew_I, positionWithinCfgI);
						m_cfg_I = cfgNew_I;
						Array.Resize<DB_UB_Config>(ref cfgNew_II, positionWithinCfgII);
						m_cfg_II = cfgNew_II;
					}
					// Rebinds the chosen standard to the new arrays and then queries the device's
					// UB state as if Read had been clicked.
					OnStandardChanged(m_standard);
					onClick(m_data.read, null);
					return;
				}
			}
			Module1.showError("Operation failed");
		}
	}

	/// <summary>
	/// EN50494 hides the three status columns, shows the frequency column and offers only positions
	/// A and B; EN50607 does the reverse and offers every POSITION value. Layout is suspended while
	/// the columns and DataSource change.
	/// </summary>
	private void OnStandardChanged(STANDARD standard)
	{
		this.m_standard = standard;
		this.m_data.grid.SuspendLayout();

		if (standard == STANDARD.EN50494)
		{
			this.m_data.available.Visible = false;
			this.m_data.used.Visible = false;
			this.m_data.locked.Visible = false;
			this.m_data.frequency.Visible = true;
			this.m_data.position.DataSource = new POSITION[] { POSITION.A, POSITION.B };

			this.Current = m_cfg_I;
		}
		else if (standard == STANDARD.EN50607)
		{
			this.m_data.available.Visible = true;
			this.m_data.used.Visible = true;
			this.m_data.locked.Visible = true;
			this.m_data.frequency.Visible = false;
			this.m_data.position.DataSource = Enum.GetValues(typeof(POSITION));

			this.Current = m_cfg_II;
		}
		m_data.grid.DataSource = this.Current;
		m_data.grid.ResumeLayout();
		// The tooltips are redone because rebinding replaces the grid's rows.
		setToolTip(m_range);
	}

	private void OnOscillatorChanged(LO lo)
	{
		// m_range is replaced before the loops, so whatever the Frequency and Transponder setters
		// compute uses the new range. Only the pools are walked, which reaches every displayed row
		// since all arrays hold pool objects.
		m_range = new CRange(CBand.Ku(), lo);
		for (int i = 0; i < m_cfg_init_I.Length; i++)
		{
			var cfg = m_cfg_init_I[i];
			cfg.Frequency = cfg.frequency;
			cfg.Transponder = cfg.transponder;
		}

		for (int i = 0; i < m_cfg_init_II.Length; i++)
		{
			var cfg = m_cfg_init_II[i];
			cfg.Frequency = cfg.frequency;
			cfg.Transponder = cfg.transponder;
		}
	}

	private void OnCheckedHeaderChanged(bool @checked)
	{
		for (int i = 0; i < m_cfg_init_I.Length; i++)
		{
			m_cfg_init_I[i].Selected = @checked;
		}
		for (int i = 0; i < m_cfg_init_II.Length; i++)
		{
			m_cfg_init_II[i].Selected = @checked;
		}
		// Ending the edit stops an open checkbox cell from keeping its old value before the column
		// repaints.
		m_data.grid.EndEdit();
		m_data.grid.InvalidateColumn(m_data.selected.Index);
	}

	/// <summary>
	/// Called directly or from another thread; a null argument repaints the whole grid, otherwise
	/// the column and row flags pick a cell, a column or a row.
	/// </summary>
	private void refreshDataGridView(RefreshGrid r)
	{
		if (m_data.grid.InvokeRequired)
		{
			m_data.grid.Invoke(new RefreshGrid.EventHandler(refreshDataGridView), r);
		}
		else if(r == null)
		{
			m_data.grid.Invalidate();
		}
		else
		{
			bool column = r.column;

			if (column && r.row) m_data.grid.InvalidateCell(r.c, r.r);
			else if (column) m_data.grid.InvalidateColumn(r.c);
			else if (r.row) m_data.grid.InvalidateRow(r.r);
		}
	}

	private void setToolTip(CRange range)
	{
		// Module1.Range builds each text from the range limits; the frequency column gets the one
		// labelled "Intermediate Frequency", the transponder column the one labelled "Frequency".
		string txt1 = Module1.Range("Intermediate Frequency", range.FrequencyMin, range.FrequencyMax);
		string txt2 = Module1.Range("Frequency", range.TransponderMin, range.TransponderMax);
		for (int i = 0; i < m_data.grid.RowCount; i++)
		{
			this.m_data.grid[m_data.frequency.Index, i].ToolTipText = txt1;
			this.m_data.grid[m_data.transponder.Index, i].ToolTipText = txt2;
		}
	}

	private void OnFrequencyChanged(DB_UB_Config sender, decimal freq)
	{
		// The entered value is passed through m_range.getFrequency before it is stored. If the
		// edited row is selected, the stored result is copied to every selected row of Current,
		// including the edited row itself.
		sender.frequency = m_range.getFrequency(freq);

		if (sender.Selected)
		{
			for (int i = 0; i < Current.Length; i++)
				if (Current[i].Selected)
					Current[i].frequency = sender.frequency;
		}
		this.m_data.grid.InvalidateColumn(this.m_data.frequency.Index);
	}

	private void OnTransponderChanged(DB_UB_Config sender, decimal freq)
	{
		// Same pattern as OnFrequencyChanged, using m_range.getTransponder.
		sender.transponder = m_range.getTransponder(freq);

		if (sender.Selected)
		{
			for (int i = 0; i < Current.Length; i++)
				if (Current[i].Selected)
					Current[i].transponder = sender.transponder;
		}
		this.m_data.grid.InvalidateColumn(this.m_data.transponder.Index);
	}

	private void OnPolarizationChanged(DB_UB_Config sender, POLARIZATION polarization)
	{
		// Stored as given, then copied to the selected rows of Current when the edited row is
		// selected.
		sender.polarization = polarization;

		if (sender.Selected)
		{
			for (int i = 0; i < Current.Length; i++)
				if (Current[i].Selected)
					Current[i].polarization = polarization;
		}
		this.m_data.grid.InvalidateColumn(this.m_data.polarization.Index);
	}

	private void OnPositionChanged(DB_UB_Config sender, POSITION position)
	{
		// Same copy rule as polarization; the position column offers only A and B under EN50494.
		sender.position = position;

		if (sender.Selected)
		{
			for (int i = 0; i < Current.Length; i++)
				if (Current[i].Selected)
					Current[i].position = position;
		}
		this.m_data.grid.InvalidateColumn(this.m_data.position.Index);
	}

	private void OnPinChanged(DB_UB_Config sender, int pin)
	{
		// The pin is stored as given, so 256 stays the "None" row; it is copied to the selected
		// rows like the other fields.
		sender.pin = pin;

		if (sender.Selected)
		{
			for (int i = 0; i < Current.Length; i++)
				if (Current[i].Selected)
					Current[i].pin = pin;
		}
		this.m_data.grid.InvalidateColumn(this.m_data.pin.Index);
	}
}
