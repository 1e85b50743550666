/*
 * Drives the reference-transponder tab. setConfig hands in an array of channelizer configurations,
 * and the tab fills combo boxes, radio buttons and numeric fields from it. User edits are written
 * back into that same array, which CTpEditor also holds, so the plots repaint from shared data.
 * Selecting a channelizer, whether in the combo box or through a user-band editor event, loads its
 * values into the controls through updateInfo. m_src records who is driving the current change,
 * and onValueChanged writes back only while it is USER, so control changes made by code do not
 * loop back into the configuration.
 */
using System;
using System.Windows.Forms;

public class CTabRefTp
{
    /// <summary>
    /// Holds controls built elsewhere; the constructor and setConfig dereference them directly, so
    /// each must be assigned before use. Only editor is created here.
    /// </summary>
    public class Data
    {
        public Panel panel;
        public ComboBox sat_input;
        public ComboBox sat_entry;
        public Button config;
        public CDbManager.Data editor;
        public Panel tp;
        public Panel ub;
        public ComboBox channelizer;
        public GroupBox group_sat;
        public RadioButton sat_A;
        public RadioButton sat_B;
        public RadioButton vertical;
        public RadioButton horizontal;
        public NumericUpDown transponder;
        public NumericUpDown frequency;
        public NumericUpDown bandwidth;
        public Button done;

        public Data()
        {
            editor = new CDbManager.Data();
        }
    }

    /// <summary>
    /// Origin of the current change: USER means control events come from the user, while the other
    /// values are set around code that changes controls so that onValueChanged ignores the events
    /// it raises.
    /// </summary>
    private enum SOURCE
    {
        USER,
        CONFIG,
        COMBOBOX,
        TP_EDITOR,
        UB_EDITOR
    }

    public event HelpTopicEventHandler Help;

    private Data m_data;
    /// <summary>
    /// Array from the last setConfig call, kept by reference; it is null before that call, which
    /// the user-band handlers check for.
    /// </summary>
    private DB_DEV_Config[] m_cfg;
    private SOURCE m_src;
    private CDbManager m_db;
    /// <summary>
    /// Maps sat_input indexes to positions: index 0 is A, index 1 is B.
    /// </summary>
    private POSITION[] m_position;
    private CTpEditor m_tpEditor;
    private CUbEditor m_ubEditor;

    public CTabRefTp(CResource resource, Data data)
    {
        m_data = data;
        m_src = SOURCE.USER;

        m_db = new CDbManager(resource, m_data.editor);
        // The entry list is filled from the current entries first, then the manager's events are
        // subscribed so later database changes refill the list and edits re-raise the help topic.
        onDatabaseUpdate(m_db.Entries); m_db.DatabaseUpdate += onDatabaseUpdate; m_db.DatabaseEdited += onDatabaseEdited;

        m_tpEditor = new CTpEditor(resource, m_data.tp); m_tpEditor.autoscaleX();
        m_ubEditor = new CUbEditor(resource, m_data.ub); m_ubEditor.UserBandModified += onUserBandModified; m_ubEditor.UserBandSelected += onUserBandSelected;

        // The first position is selected before the handler is attached, so this selection does
        // not set m_tpEditor.Position.
        m_position = new POSITION[] { POSITION.A, POSITION.B };    for (int i = 0; i < m_position.Length; ++i) { m_data.sat_input.Items.Add("SAT " + m_position[i]); }    m_data.sat_input.SelectedIndex = 0;    m_data.sat_input.SelectedIndexChanged += onSelectedIndexChanged;
        m_data.sat_entry.SelectedIndexChanged += onSelectedIndexChanged;

        m_data.channelizer.SelectedIndexChanged += onSelectedIndexChanged;

        // All radio buttons and numeric fields share onValueChanged, which tells them apart by
        // sender.
        m_data.vertical.Text = "Vertical"; m_data.vertical.CheckedChanged += onValueChanged;
        m_data.horizontal.Text = "Horizontal"; m_data.horizontal.CheckedChanged += onValueChanged;

        m_data.sat_A.Text = "Sat A"; m_data.sat_A.CheckedChanged += onValueChanged;
        m_data.sat_B.Text = "Sat B"; m_data.sat_B.CheckedChanged += onValueChanged;

        m_data.transponder.ValueChanged += onValueChanged;
        m_data.frequency.ValueChanged += onValueChanged;
        m_data.bandwidth.ValueChanged += onValueChanged;

        m_data.config.Text = "Edit Database"; m_data.config.Image = resource.get(CResource.ICON.EDIT); m_data.config.Click += onClick;
        m_data.done.Text = "Done"; m_data.done.Image = resource.get(CResource.ICON.ARROW_RETURN); m_data.done.Click += onClick;

        // The setter raises Help only when showing, so starting hidden raises nothing.
        Visible = false;
    }

    /// <summary>
    /// Brings the panel to the front before changing visibility; showing raises Help with the
    /// static editor topic, hiding raises nothing.
    /// </summary>
    public bool Visible { set { Panel panel1 = m_data.panel; panel1.BringToFront(); panel1.Visible = value; if (value) { HelpTopicEventHandler helpEvent1 = Help; if (helpEvent1 != null) { helpEvent1(TOPIC.static_editor); } } } get { return m_data.panel.Visible; } }

    /// <summary>
    /// Loads a new configuration array while m_src is CONFIG, so the value events raised by these
    /// control changes are not written back; if another source already holds m_src it is left in
    /// place. Example: with three entries the channelizer list gets three items, index 0 is
    /// selected, and the resulting selection event loads entry 0 and points both editors at it.
    /// </summary>
    public void setConfig(CDevChannel.MODE mode, DB_DEV_Config[] config, int gap, bool position)
    {
        if (SOURCE.USER == m_src) { m_src = SOURCE.CONFIG; }

        m_cfg = config;

        m_data.sat_input.Enabled = position;
        m_data.group_sat.Enabled = position;

        // With no entries the fallback range is built but the block below is skipped, so the
        // numeric controls keep their earlier limits and values.
        CRange range = (0 < m_cfg.Length) ? m_cfg[0].Range : new CRange(CBand.Ku(), new LO(9750, 10600));

        if (0 < m_cfg.Length)
        {
            // Each value is reset to its minimum only after both limits are set, which keeps it
            // inside the new range.
            m_data.transponder.Minimum = range.TransponderMin;
            m_data.transponder.Maximum = range.TransponderMax;
            m_data.transponder.Value = range.TransponderMin;
            m_data.frequency.Minimum = range.OutFreqMin;
            m_data.frequency.Maximum = range.OutFreqMax;
            m_data.frequency.Value = range.OutFreqMin;
            m_data.bandwidth.Minimum = range.BandwidthMin;
            m_data.bandwidth.Maximum = range.BandwidthMax;
            m_data.bandwidth.Value = range.BandwidthMin;
        }

        // Any selection event raised by clearing carries index -1, which onSelectedIndexChanged
        // ignores.
        m_data.channelizer.Items.Clear();
        for (int i = 0; i < m_cfg.Length; ++i)
        {
            m_data.channelizer.Items.Add("Channelizer " + m_cfg[i].Channelizer);
        }
        if (0 < m_cfg.Length)
        {
            m_data.channelizer.SelectedIndex = 0;
        }
        // CTpEditor keeps this same array, so edits written into it by onValueChanged appear on
        // its next repaint.
        m_tpEditor.setConfig(mode, config, gap);
        m_tpEditor.autoscaleX();

        m_ubEditor.setConfig(mode, config, gap);
        m_ubEditor.autoscaleX();

        if (SOURCE.CONFIG == m_src) { m_src = SOURCE.USER; }
    }

    /// <summary>
    /// Claims m_src only when no other source holds it, so a nested update keeps the outermost
    /// marker.
    /// </summary>
    private void setSource(SOURCE source)
    {
        if (SOURCE.USER == m_src) { m_src = source; }
    }

    /// <summary>
    /// Releases m_src only if the same source holds it.
    /// </summary>
    private void clrSource(SOURCE source)
    {
        if (source == m_src) { m_src = SOURCE.USER; }
    }

    /// <summary>
    /// Called when the user-band editor changes a configuration, found here by reference. If it is
    /// not the selected channelizer, selecting it loads it through onSelectedIndexChanged; if it
    /// already is, no selection event would fire, so the controls are reloaded and the transponder
    /// plot repainted directly. UB_EDITOR is held throughout so the resulting control events are
    /// not written back.
    /// </summary>
    private void onUserBandModified(DB_DEV_Config cfg)
    {
        DB_DEV_Config[] array = m_cfg;

        if (array != null)
        {
            if (SOURCE.USER == m_src) { m_src = SOURCE.UB_EDITOR; }

            for (int i = 0, j = array.Length; i < j; ++i)
            {
                if (cfg != array[i]) { continue; }

                if (m_data.channelizer.SelectedIndex != i) { m_data.channelizer.SelectedIndex = i; }
                else { updateInfo(cfg); m_tpEditor.Invalidate(); }

                break;
            }

            if (SOURCE.UB_EDITOR == m_src) { m_src = SOURCE.USER; }
        }
    }

    /// <summary>
    /// Same reference lookup as onUserBandModified, but it only moves the selection; an already
    /// selected or unknown configuration changes nothing.
    /// </summary>
    private void onUserBandSelected(DB_DEV_Config cfg)
    {
        DB_DEV_Config[] array = m_cfg;

        if (array != null)
        {
            if (SOURCE.USER == m_src) { m_src = SOURCE.UB_EDITOR; }

            for (int i = 0, j = array.Length; i < j; ++i)
            {
                if (cfg != array[i]) { continue; }

                if (m_data.channelizer.SelectedIndex != i) { m_data.channelizer.SelectedIndex = i; }

                break;
            }

            if (SOURCE.UB_EDITOR == m_src) { m_src = SOURCE.USER; }
        }
    }

    /// <summary>
    /// Copies one configuration into the controls. Each assignment can raise CheckedChanged or
    /// ValueChanged, so callers move m_src away from USER first to keep onValueChanged from writing
    /// the values back.
    /// </summary>
    private void updateInfo(DB_DEV_Config cfg)
    {
        m_data.vertical.Checked = cfg.Polarization == POLARIZATION.VERTICAL;
        m_data.horizontal.Checked = cfg.Polarization == POLARIZATION.HORIZONTAL;

        m_data.sat_A.Checked = cfg.Position == POSITION.A;
        m_data.sat_B.Checked = cfg.Position == POSITION.B;        

        decimal value;
        
        value = cfg.Transponder;    m_data.transponder.Set(value);
        value = cfg.Frequency;      m_data.frequency.Set(value);
        value = cfg.Bandwidth;      m_data.bandwidth.Set(value);
    }

    private void onDatabaseUpdate(DB_Ref_Entry[] entries)
    {
        // With no entries nothing is selected. Selecting raises onSelectedIndexChanged, but in the
        // constructor that handler is attached only afterwards.
        m_data.sat_entry.Items.Clear(); for (int i = 0; i < entries.Length; ++i) { m_data.sat_entry.Items.Add(entries[i].Description); }    if (entries.Length > 0) { m_data.sat_entry.SelectedIndex = 0; }
    }

    /// <summary>
    /// Raised by the database manager after an edit; announces the static editor help topic again.
    /// </summary>
    private void onDatabaseEdited()
    {
        HelpTopicEventHandler helpEvent1 = Help; if (helpEvent1 != null) { helpEvent1(TOPIC.static_editor); }
    }    

    /// <summary>
    /// One handler for the three combo boxes, dispatched by sender; a negative index (no selection)
    /// or one past the backing array is ignored.
    /// </summary>
    private void onSelectedIndexChanged(object sender, EventArgs e)
    {
        // Loads the entry under COMBOBOX so the control events it raises are not written back,
        // then points both editors at the same index.
        if (sender == m_data.channelizer)
        {
            ComboBox box = (ComboBox)sender;    int index = box.SelectedIndex;

            if (0 <= index)
            {
                DB_DEV_Config[] cfg = m_cfg; if (index < cfg.Length)
                {
                    if (SOURCE.USER == m_src) { m_src = SOURCE.COMBOBOX; }
                    updateInfo(cfg[index]);
                    if (SOURCE.COMBOBOX == m_src) { m_src = SOURCE.USER; }

                    m_tpEditor.Channelizer = index;
                    m_tpEditor.Invalidate();

                    m_ubEditor.Channelizer = index;
                    m_ubEditor.Invalidate();
                }
            }
        }
        else if (sender == m_data.sat_input)
        {
            ComboBox box = (ComboBox)sender;    int index = box.SelectedIndex;

            if (0 <= index)
            {
                // The Position setter repaints only when the position actually changes.
                POSITION[] array = m_position; if (index < array.Length) { m_tpEditor.Position = array[index]; }
            }
        }
        else if (sender == m_data.sat_entry)
        {
            ComboBox box = (ComboBox)sender;    int index = box.SelectedIndex;

            if (0 <= index)
            {
                // Entries are read from the manager each time, so the index is checked against its
                // current length.
                if (index < m_db.Entries.Length) { m_tpEditor.Database = m_db.Entries[index]; }
            }
        }
    }

    /// <summary>
    /// Writes a user edit into the selected configuration, then points both editors at it and
    /// repaints; nothing happens unless m_src is USER and a channelizer is selected.
    /// </summary>
    private void onValueChanged(object sender, EventArgs e)
    {
        if (SOURCE.USER == m_src)
        {        
            {
                int index = m_data.channelizer.SelectedIndex;

                if (index >= 0)
                {
                    DB_DEV_Config[] array = m_cfg; if (index < array.Length)
                    {
                        {
                            Data data = m_data;

                            if (sender == data.vertical) { array[index].Polarization = POLARIZATION.VERTICAL; }
                            else if (sender == data.horizontal) { array[index].Polarization = POLARIZATION.HORIZONTAL; }
                            else if (sender == data.sat_A) { array[index].Position = POSITION.A; }
                            else if (sender == data.sat_B) { array[index].Position = POSITION.B; }
                            else
                            {
                                if (sender == data.transponder)
                                {
                                    // The control value is truncated to an integer before storing,
                                    // e.g. 11.7 becomes 11, then read back from the configuration
                                    // and pushed to the control so it shows what was stored.
                                    decimal value = decimal.ToInt32(data.transponder.Value);

                                    m_cfg[index].Transponder = value;

                                    decimal fetcher1 = m_cfg[index].Transponder;

                                    m_data.transponder.Set(fetcher1);
                                }
                                else if (sender == data.frequency)
                                {
                                    decimal value = decimal.ToInt32(data.frequency.Value);

                                    m_cfg[index].Frequency = value;

                                    decimal fetcher1 = m_cfg[index].Frequency;

                                    m_data.frequency.Set(fetcher1);
                                }
                                else if (sender == data.bandwidth)
                                {
                                    // Bandwidth is truncated on the way into the configuration
                                    // instead of before it, with the same read-back into the
                                    // control.
                                    decimal value = data.bandwidth.Value;

                                    m_cfg[index].Bandwidth = decimal.ToInt32(value);

                                    decimal fetcher1 = m_cfg[index].Bandwidth;

                                    m_data.bandwidth.Set(fetcher1);
                                }
                            }
                        }

                        m_tpEditor.Channelizer = index;
                        m_tpEditor.Invalidate();

                        m_ubEditor.Channelizer = index;
                        m_ubEditor.Invalidate();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Done raises the configuration help topic and hides the tab; Edit Database raises the
    /// database help topic and shows the database manager.
    /// </summary>
    private void onClick(object sender, EventArgs e)
    {
        if (sender == m_data.done)
        {
            HelpTopicEventHandler helpEvent1 = Help; if (helpEvent1 != null) { helpEvent1(TOPIC.config_edition); }
            Visible = false;
        }
        if (sender == m_data.config)
        {
            HelpTopicEventHandler helpEvent1 = Help; if (helpEvent1 != null) { helpEvent1(TOPIC.db_editor); }
            m_db.Visible = true;
        }
    }
}
