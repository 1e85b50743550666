/*
 * Builds, in code, the controls of the static editor with its transponder database editor, the
 * device status view, the user-band test view and the self-test view, and stores them in each
 * view's Data object, which MainWindow then passes to that view's class. Each builder makes or
 * fills a Data, places controls at fixed pixel positions or docks them, and returns it. Small
 * helpers turn each placement into one call. No handler is attached here, so the views get their
 * behaviour only from the classes that receive these objects.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace UCIIP
{
    /// <summary>
    /// The controls of the views whose code takes them as Data: the static editor over the
    /// configuration view and its transponder database editor.
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Sets the bounds in parent's client coordinates, adds the control to parent and returns
        /// it typed as passed, so a field can be assigned in the same expression.
        /// </summary>
        private static T at<T>(Control parent, T control, int x, int y, int width, int height) where T : Control
        {
            control.SetBounds(x, y, width, height);
            parent.Controls.Add(control);
            return control;
        }

        /// <summary>
        /// The 3-pixel drop lines the caption up with a 21-pixel input placed at the same y; with
        /// AutoSize on, the label takes its text's size instead of the 90 × 20 given.
        /// </summary>
        private static Label label(Control parent, string text, int x, int y)
        {
            return at(parent, new Label { Text = text, AutoSize = true }, x, y + 3, 90, 20);
        }

        /// <summary>Static editor: satellite and list choice, transponder and user-band plots, band properties.</summary>
        private static CTabRefTp.Data refTpData()
        {
            // Everything is placed on one panel in absolute positions: the choice row at y 8, the
            // transponder plot at 40, the user-band plot at 245 and the band properties row at
            // 405.
            var d = new CTabRefTp.Data();
            d.panel = new Panel { Dock = DockStyle.Fill, BackColor = SystemColors.Control };
            label(d.panel, "Input", 8, 8);
            d.sat_input = at(d.panel, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, 60, 8, 100, 21);
            label(d.panel, "Transponders", 180, 8);
            d.sat_entry = at(d.panel, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, 270, 8, 260, 21);
            d.config = at(d.panel, new Button { ImageAlign = ContentAlignment.MiddleLeft }, 550, 6, 130, 25);
            d.done = at(d.panel, new Button { ImageAlign = ContentAlignment.MiddleLeft }, 690, 6, 100, 25);
            // Anchored left and right, the two plot panels widen and narrow with the window while
            // their height stays fixed at 200 and 150 pixels.
            d.tp = at(d.panel, new Panel { Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right }, 8, 40, 1150, 200);
            d.ub = at(d.panel, new Panel { Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right }, 8, 245, 1150, 150);
            label(d.panel, "Channel", 8, 405);
            d.channelizer = at(d.panel, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, 70, 405, 140, 21);
            d.group_sat = at(d.panel, new GroupBox { Text = "Satellite" }, 230, 398, 170, 45);
            // Each radio pair sits in its own group box, so choosing a satellite does not clear
            // the polarization choice: radio buttons exclude each other only within one container.
            d.sat_A = at(d.group_sat, new RadioButton(), 10, 16, 70, 22);
            d.sat_B = at(d.group_sat, new RadioButton(), 90, 16, 70, 22);
            var polarization = at(d.panel, new GroupBox { Text = "Polarization" }, 410, 398, 200, 45);
            d.vertical = at(polarization, new RadioButton(), 10, 16, 85, 22);
            d.horizontal = at(polarization, new RadioButton(), 100, 16, 95, 22);
            label(d.panel, "Transponder", 620, 405);
            // Three decimals and a 0.125 step make each arrow click move the value by an eighth,
            // e.g. 10.000 to 10.125.
            d.transponder = at(d.panel, new NumericUpDown { DecimalPlaces = 3, Increment = 0.125m }, 710, 405, 90, 21);
            label(d.panel, "Frequency", 810, 405);
            d.frequency = at(d.panel, new NumericUpDown { DecimalPlaces = 3, Increment = 0.125m }, 885, 405, 90, 21);
            label(d.panel, "Bandwidth", 985, 405);
            d.bandwidth = at(d.panel, new NumericUpDown(), 1060, 405, 60, 21);
            // d.editor must already hold a Data object, since dbManagerData only fills its fields;
            // its panel, docked to fill, is then added over the static editor's own panel.
            dbManagerData(d.editor);
            d.panel.Controls.Add(d.editor.panel);
            return d;
        }

        /// <summary>Transponder database editor: the lists, their transponders and the import and export buttons.</summary>
        private static void dbManagerData(CDbManager.Data d)
        {
            // Fills d in place rather than returning a new object, so the caller's reference stays
            // the one the static editor holds.
            d.panel = new Panel { Dock = DockStyle.Fill, BackColor = SystemColors.Control };
            var tools = new ToolStrip { Dock = DockStyle.Top };
            d.selector = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 300 };
            d.add = new ToolStripButton();
            d.del = new ToolStripButton();
            d.copy = new ToolStripButton();
            d.edit = new ToolStripButton();
            // The selector and the four buttons share one tool strip docked at the top.
            tools.Items.AddRange(new ToolStripItem[] { d.selector, d.add, d.del, d.copy, d.edit });
            d.control = new Panel { Dock = DockStyle.Top, Height = 34 };
            label(d.control, "Name", 8, 6);
            d.name = at(d.control, new TextBox(), 60, 6, 260, 21);
            d.apply = at(d.control, new Button(), 330, 4, 28, 25);
            d.cancel = at(d.control, new Button(), 362, 4, 28, 25);
            d.import = at(d.control, new Button(), 400, 4, 170, 25);
            // With AutoGenerateColumns off, only the six columns defined below appear, each bound
            // through DataPropertyName to the property of that name on the bound rows;
            // AllowUserToAddRows off removes the grid's blank entry row.
            d.grid = new DataGridView { Dock = DockStyle.Fill, AutoGenerateColumns = false, AllowUserToAddRows = false };
            d.frequency = new DataGridViewTextBoxColumn { HeaderText = "Frequency", DataPropertyName = "Frequency" };
            d.country = new DataGridViewTextBoxColumn { HeaderText = "Country", DataPropertyName = "Country" };
            d.provider = new DataGridViewTextBoxColumn { HeaderText = "Provider", DataPropertyName = "Provider" };
            d.polarization = new DataGridViewComboBoxColumn { HeaderText = "Polarization", DataPropertyName = "Polarization" };
            d.rollOff = new DataGridViewTextBoxColumn { HeaderText = "Roll off", DataPropertyName = "RollOff" };
            d.symbolRate = new DataGridViewTextBoxColumn { HeaderText = "Symbol rate", DataPropertyName = "SymbolRate" };
            d.grid.Columns.AddRange(new DataGridViewColumn[] { d.frequency, d.country, d.provider, d.polarization, d.rollOff, d.symbolRate });
            var bottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };
            d.db_import = new Button { Width = 150 };
            d.db_export = new Button { Width = 150 };
            d.back = new Button { Width = 120 };
            d.save = new Button { Width = 150 };
            bottom.Controls.AddRange(new Control[] { d.db_import, d.db_export, d.back, d.save });
            // The grid, docked to fill, is added first and the docked strips after it: WinForms
            // docks the last-added controls first, so the buttons take the bottom edge, the tool
            // strip the top, the name row goes under the tool strip and the grid fills what is
            // left; changing the order of these adds changes the layout.
            d.panel.Controls.Add(d.grid);
            d.panel.Controls.Add(d.control);
            d.panel.Controls.Add(tools);
            d.panel.Controls.Add(bottom);
        }
    }
}

namespace UCIIP
{
    public partial class MainWindow
    {
        private static DataGridViewImageColumn image(string header, string property)
        {
            // A fixed width of 70 keeps the image columns narrow whatever the image size.
            var column = new DataGridViewImageColumn { HeaderText = header, DataPropertyName = property, Width = 70 };
            // With the style's NullValue set to null, a cell whose value is null draws nothing
            // instead of the column's default placeholder image.
            column.DefaultCellStyle.NullValue = null;
            return column;
        }

        /// <summary>Device status: the label table, the analog emulation box and the user-band table.</summary>
        private static CTabDevStatus.Data statusData()
        {
            var d = new CTabDevStatus.Data();
            // Created hidden, like the user-band and self-test panels, since the content area
            // shows one view at a time.
            d.panel = new Panel { Dock = DockStyle.Fill, Visible = false };
            // Two columns of ten rows: the first column is 28 pixels wide and the second takes all
            // the rest of the 300, each row 27 pixels high, so the table is 270 pixels tall.
            d.tablePanel = new TableLayoutPanel { Dock = DockStyle.Left, Width = 300, ColumnCount = 2, RowCount = 10 };
            d.tablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 28));
            d.tablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            for (int i = 0; i < 10; i++)
                d.tablePanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 27));
            // ThreeState lets this box show checked, unchecked and indeterminate.
            d.agcControl = new CheckBox { ThreeState = true, Dock = DockStyle.Bottom, Height = 30 };
            // The grid is read only, so all its columns only display values.
            d.grid = new DataGridView { Dock = DockStyle.Fill, AutoGenerateColumns = false, AllowUserToAddRows = false, ReadOnly = true, RowHeadersVisible = false };
            d.ub = new DataGridViewTextBoxColumn { HeaderText = "UB", DataPropertyName = "UB", Width = 60 };
            d.available = image("Available", "Available");
            d.used = image("Used", "Used");
            d.locked = image("Protected", "Protected");
            d.frequency = new DataGridViewTextBoxColumn { HeaderText = "Frequency", DataPropertyName = "Frequency" };
            d.switches = new DataGridViewTextBoxColumn { HeaderText = "Switches", DataPropertyName = "Switches" };
            d.grid.Columns.AddRange(new DataGridViewColumn[] { d.ub, d.available, d.used, d.locked, d.frequency, d.switches });
            var left = new Panel { Dock = DockStyle.Left, Width = 300 };
            left.Controls.Add(d.tablePanel);
            left.Controls.Add(d.agcControl);
            // Added before the left panel so that the left panel docks first and the grid fills
            // the rest; inside the left panel the same rule puts the AGC box at the bottom under
            // the table.
            d.panel.Controls.Add(d.grid);
            d.panel.Controls.Add(left);
            return d;
        }

        /// <summary>User-band test: standard and oscillator choice, buttons and the user-band table.</summary>
        private static CTabUbCmd.Data ubCmdData()
        {
            var d = new CTabUbCmd.Data();
            d.panel = new Panel { Dock = DockStyle.Fill, Visible = false };
            var left = new Panel { Dock = DockStyle.Left, Width = 200 };
            label(left, "Standard", 8, 8);
            // CheckOnClick ticks an item on the first click instead of needing a selection click
            // first.
            d.standard = at(left, new CheckedListBox { CheckOnClick = true }, 8, 30, 180, 40);
            label(left, "LNB oscillator", 8, 80);
            d.oscillator = at(left, new CheckedListBox { CheckOnClick = true }, 8, 102, 180, 60);
            d.read = at(left, new Button(), 8, 175, 180, 27);
            d.load = at(left, new Button(), 8, 207, 180, 27);
            d.reset = at(left, new Button(), 8, 239, 180, 27);
            // Unlike the status grid this one is editable, so the Selected column can be ticked,
            // while the UB column is read only on its own.
            d.grid = new DataGridView { Dock = DockStyle.Fill, AutoGenerateColumns = false, AllowUserToAddRows = false, RowHeadersVisible = false };
            d.selected = new DataGridViewCheckBoxColumn { HeaderText = "Selected", DataPropertyName = "Selected", Width = 60 };
            d.ub = new DataGridViewTextBoxColumn { HeaderText = "UB", DataPropertyName = "UB", ReadOnly = true, Width = 50 };
            d.available = image("Available", "Available");
            d.used = image("Used", "Used");
            d.locked = image("Protected", "Protected");
            d.frequency = new DataGridViewTextBoxColumn { HeaderText = "Frequency", DataPropertyName = "Frequency" };
            d.transponder = new DataGridViewTextBoxColumn { HeaderText = "Transponder", DataPropertyName = "Transponder" };
            d.polarization = new DataGridViewComboBoxColumn { HeaderText = "Polarization", DataPropertyName = "Polarization" };
            d.position = new DataGridViewComboBoxColumn { HeaderText = "Position", DataPropertyName = "Position" };
            d.pin = new DataGridViewComboBoxColumn { HeaderText = "Pin", DataPropertyName = "Pin" };
            // The two button columns have no DataPropertyName and an empty header, so they are
            // bound to nothing and have no header text here.
            d.switchOn = new DataGridViewButtonColumn { HeaderText = "", Width = 60 };
            d.switchOff = new DataGridViewButtonColumn { HeaderText = "", Width = 60 };
            d.grid.Columns.AddRange(new DataGridViewColumn[] { d.selected, d.ub, d.available, d.used, d.locked, d.frequency, d.transponder, d.polarization, d.position, d.pin, d.switchOn, d.switchOff });
            d.panel.Controls.Add(d.grid);
            d.panel.Controls.Add(left);
            return d;
        }

        /// <summary>
        /// Puts the caption at x and the input 80 pixels to its right on the same row, e.g. a
        /// caption at (8, 40) gets its input at (88, 40).
        /// </summary>
        private static NumericUpDown number(Control parent, string caption, int x, int y)
        {
            label(parent, caption, x, y);
            // Both limits are widened from the control's defaults to ±100000; with no decimal
            // places set, the value steps in whole numbers.
            return at(parent, new NumericUpDown { Maximum = 100000, Minimum = -100000 }, x + 80, y, 70, 20);
        }

        /// <summary>
        /// One group box per axis, 170 × 205 pixels at the given x, with its five value rows 32
        /// pixels apart from y 40 to 168.
        /// </summary>
        private static CTabDevSelftest.Data.Display.Scale scale(Control parent, string name, int x)
        {
            var s = new CTabDevSelftest.Data.Display.Scale();
            var box = at(parent, new GroupBox { Text = name }, x, 0, 170, 205);
            s.axis = at(box, new CheckBox { Text = "Axis" }, 8, 16, 70, 20);
            // Autoscale starts ticked, the axis box unticked.
            s.autoscale = at(box, new CheckBox { Text = "Auto", Checked = true }, 85, 16, 70, 20);
            s.origin = number(box, "Origin", 8, 40);
            s.graduation = number(box, "Graduation", 8, 72);
            s.step = number(box, "Step", 8, 104);
            s.min = number(box, "Min", 8, 136);
            s.max = number(box, "Max", 8, 168);
            return s;
        }

        /// <summary>Self test: the plot and, below it, modes, run and status panels, scales and read buttons.</summary>
        private static CTabDevSelftest.Data selftestData()
        {
            var d = new CTabDevSelftest.Data();
            // The plot spans the top 300 pixels; the mode choice, run panel, status panel and
            // scales share the row below it, starting at y 315.
            d.panel = new Panel { Dock = DockStyle.Fill, Visible = false };
            d.plot = at(d.panel, new Panel { Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right }, 8, 8, 1160, 300);
            var modes = at(d.panel, new GroupBox { Text = "Mode" }, 8, 315, 140, 100);
            d.modeBurnIn = at(modes, new RadioButton { Text = "Burn in" }, 8, 18, 120, 22);
            d.modeLTL = at(modes, new RadioButton { Text = "Long term log" }, 8, 42, 120, 22);
            d.modeSpectrum = at(modes, new RadioButton { Text = "Spectrum" }, 8, 66, 120, 22);
            d.read = at(d.panel, new Button { Text = "Read" }, 8, 425, 140, 27);
            d.readAgain = at(d.panel, new Button { Text = "Read again" }, 8, 457, 140, 27);

            // d must already hold burnInRun, spectrumRun, burnInStatus, ltlStatus and display,
            // since this method only fills their fields.
            var run = d.burnInRun;
            // The burn-in run panel and the spectrum panel get the same bounds, as do the two
            // status panels at x 480; this method leaves all four visible, so each pair lies on
            // top of each other here.
            run.panel = at(d.panel, new Panel(), 155, 315, 320, 205);
            run.delay = at(run.panel, new CheckBox { Text = "Start on next boot" }, 8, 5, 150, 22);
            run.halt = at(run.panel, new CheckBox { Text = "Halt on failure" }, 165, 5, 150, 22);
            // Both pattern choices sit directly on the run panel, so they form one group with
            // Continuously chosen.
            run.pattern_all = at(run.panel, new RadioButton { Text = "Continuously", Checked = true }, 8, 30, 150, 22);
            run.pattern_seq = at(run.panel, new RadioButton { Text = "Sequence" }, 165, 30, 150, 22);
            run.duration = number(run.panel, "Duration", 8, 60);
            run.errors = number(run.panel, "Errors", 8, 90);
            run.start = at(run.panel, new Button { Text = "Start" }, 8, 125, 100, 27);
            run.stop = at(run.panel, new Button { Text = "Stop" }, 115, 125, 100, 27);

            var spectrum = d.spectrumRun;
            spectrum.panel = at(d.panel, new Panel(), 155, 315, 320, 205);
            spectrum.freq_start = number(spectrum.panel, "Start MHz", 8, 5);
            spectrum.freq_stop = number(spectrum.panel, "Stop MHz", 8, 32);
            spectrum.samples = number(spectrum.panel, "Samples", 8, 59);
            spectrum.FFT = number(spectrum.panel, "Passes", 8, 86);
            spectrum.wideband = at(spectrum.panel, new CheckBox { Text = "Wideband" }, 170, 5, 140, 22);
            spectrum.start = at(spectrum.panel, new Button { Text = "Capture" }, 8, 118, 100, 27);
            spectrum.band = at(spectrum.panel, new GroupBox { Text = "Input" }, 170, 30, 145, 170);
            // The four inputs, the polarization pair and the band pair sit in separate containers,
            // so one choice from each group stays selected: A, Vertical and Low band at the start.
            spectrum.sat_A = at(spectrum.band, new RadioButton { Text = "A", Checked = true }, 8, 16, 40, 20);
            spectrum.sat_B = at(spectrum.band, new RadioButton { Text = "B" }, 50, 16, 40, 20);
            spectrum.sat_C = at(spectrum.band, new RadioButton { Text = "C" }, 8, 38, 40, 20);
            spectrum.sat_D = at(spectrum.band, new RadioButton { Text = "D" }, 50, 38, 40, 20);
            var pol = at(spectrum.band, new Panel(), 8, 62, 130, 48);
            spectrum.vertical = at(pol, new RadioButton { Text = "Vertical", Checked = true }, 0, 0, 120, 22);
            spectrum.horizontal = at(pol, new RadioButton { Text = "Horizontal" }, 0, 24, 120, 22);
            var band = at(spectrum.band, new Panel(), 8, 112, 130, 48);
            spectrum.low = at(band, new RadioButton { Text = "Low band", Checked = true }, 0, 0, 120, 22);
            spectrum.high = at(band, new RadioButton { Text = "High band" }, 0, 24, 120, 22);

            var burnIn = d.burnInStatus;
            burnIn.panel = at(d.panel, new Panel(), 480, 315, 320, 205);
            // AutoCheck off keeps a click from toggling these boxes, so they only show the state
            // that code gives them.
            burnIn.set = at(burnIn.panel, new CheckBox { Text = "Set", AutoCheck = false }, 8, 5, 100, 22);
            burnIn.completed = at(burnIn.panel, new CheckBox { Text = "Completed", AutoCheck = false }, 8, 30, 100, 22);
            burnIn.failed = at(burnIn.panel, new CheckBox { Text = "Failed", AutoCheck = false }, 8, 55, 100, 22);
            label(burnIn.panel, "Reboots", 130, 5);
            burnIn.reboot = at(burnIn.panel, new Label(), 200, 8, 100, 20);
            label(burnIn.panel, "Time", 130, 30);
            burnIn.samples = at(burnIn.panel, new Label(), 200, 33, 100, 20);
            burnIn.update = at(burnIn.panel, new Button { Text = "Read status" }, 8, 90, 120, 27);

            var ltl = d.ltlStatus;
            ltl.panel = at(d.panel, new Panel(), 480, 315, 320, 205);
            label(ltl.panel, "Hours", 8, 5);
            ltl.hours = at(ltl.panel, new Label(), 90, 8, 100, 20);
            label(ltl.panel, "Reboots", 8, 30);
            ltl.reboot = at(ltl.panel, new Label(), 90, 33, 100, 20);
            label(ltl.panel, "T min", 8, 55);
            ltl.Tmin = at(ltl.panel, new Label(), 90, 58, 100, 20);
            label(ltl.panel, "T max", 8, 80);
            ltl.Tmax = at(ltl.panel, new Label(), 90, 83, 100, 20);
            ltl.update = at(ltl.panel, new Button { Text = "Read status" }, 8, 110, 120, 27);

            // The two scales sit side by side, X at 0 and Y at 175, leaving 5 pixels between the
            // 170-pixel boxes.
            d.display.panel = at(d.panel, new Panel(), 810, 315, 350, 210);
            d.display.Xscale = scale(d.display.panel, "X scale", 0);
            d.display.Yscale = scale(d.display.panel, "Y scale", 175);
            return d;
        }
    }
}
