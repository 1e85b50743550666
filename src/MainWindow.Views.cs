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
        private static T at<T>(Control parent, T control, int x, int y, int width, int height) where T : Control
        {
            control.SetBounds(x, y, width, height);
            parent.Controls.Add(control);
            return control;
        }

        private static Label label(Control parent, string text, int x, int y)
        {
            return at(parent, new Label { Text = text, AutoSize = true }, x, y + 3, 90, 20);
        }

        /// <summary>Static editor: satellite and list choice, transponder and user-band plots, band properties.</summary>
        private static CTabRefTp.Data refTpData()
        {
            var d = new CTabRefTp.Data();
            d.panel = new Panel { Dock = DockStyle.Fill, BackColor = SystemColors.Control };
            label(d.panel, "Input", 8, 8);
            d.sat_input = at(d.panel, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, 60, 8, 100, 21);
            label(d.panel, "Transponders", 180, 8);
            d.sat_entry = at(d.panel, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, 270, 8, 260, 21);
            d.config = at(d.panel, new Button { ImageAlign = ContentAlignment.MiddleLeft }, 550, 6, 130, 25);
            d.done = at(d.panel, new Button { ImageAlign = ContentAlignment.MiddleLeft }, 690, 6, 100, 25);
            d.tp = at(d.panel, new Panel { Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right }, 8, 40, 1150, 200);
            d.ub = at(d.panel, new Panel { Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right }, 8, 245, 1150, 150);
            label(d.panel, "Channel", 8, 405);
            d.channelizer = at(d.panel, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, 70, 405, 140, 21);
            d.group_sat = at(d.panel, new GroupBox { Text = "Satellite" }, 230, 398, 170, 45);
            d.sat_A = at(d.group_sat, new RadioButton(), 10, 16, 70, 22);
            d.sat_B = at(d.group_sat, new RadioButton(), 90, 16, 70, 22);
            var polarization = at(d.panel, new GroupBox { Text = "Polarization" }, 410, 398, 200, 45);
            d.vertical = at(polarization, new RadioButton(), 10, 16, 85, 22);
            d.horizontal = at(polarization, new RadioButton(), 100, 16, 95, 22);
            label(d.panel, "Transponder", 620, 405);
            d.transponder = at(d.panel, new NumericUpDown { DecimalPlaces = 3, Increment = 0.125m }, 710, 405, 90, 21);
            label(d.panel, "Frequency", 810, 405);
            d.frequency = at(d.panel, new NumericUpDown { DecimalPlaces = 3, Increment = 0.125m }, 885, 405, 90, 21);
            label(d.panel, "Bandwidth", 985, 405);
            d.bandwidth = at(d.panel, new NumericUpDown(), 1060, 405, 60, 21);
            dbManagerData(d.editor);
            d.panel.Controls.Add(d.editor.panel);
            return d;
        }

        /// <summary>Transponder database editor: the lists, their transponders and the import and export buttons.</summary>
        private static void dbManagerData(CDbManager.Data d)
        {
            d.panel = new Panel { Dock = DockStyle.Fill, BackColor = SystemColors.Control };
            var tools = new ToolStrip { Dock = DockStyle.Top };
            d.selector = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 300 };
            d.add = new ToolStripButton();
            d.del = new ToolStripButton();
            d.copy = new ToolStripButton();
            d.edit = new ToolStripButton();
            tools.Items.AddRange(new ToolStripItem[] { d.selector, d.add, d.del, d.copy, d.edit });
            d.control = new Panel { Dock = DockStyle.Top, Height = 34 };
            label(d.control, "Name", 8, 6);
            d.name = at(d.control, new TextBox(), 60, 6, 260, 21);
            d.apply = at(d.control, new Button(), 330, 4, 28, 25);
            d.cancel = at(d.control, new Button(), 362, 4, 28, 25);
            d.import = at(d.control, new Button(), 400, 4, 170, 25);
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
            d.panel.Controls.Add(d.grid);
            d.panel.Controls.Add(d.control);
            d.panel.Controls.Add(tools);
            d.panel.Controls.Add(bottom);
        }
    }
}
