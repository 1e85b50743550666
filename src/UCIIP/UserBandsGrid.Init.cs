using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Windows.Forms;

namespace UCIIP
{
    /// <summary>
    /// Commands a user-band grid raises. Its "Add / Remove Channels" button selects the group of
    /// the grid, which opens the channel selection of that group.
    /// </summary>
    public enum ChannelCmd
    {
        CMD_SELECTED_GROUP,
        ADD_REM_CHANNEL = CMD_SELECTED_GROUP
    }

    public partial class UserBandsGrid
    {
        /// <summary>Grid of the user bands of output outputIdx, its choices filled from the resource.</summary>
        public UserBandsGrid(CResource resource, int outputIdx)
        {
            InitializeComponent();
            PostInit();
            m_outputIdx = outputIdx;
            m_en50494 = resource.get(CResource.STRING.STANDARD_50494);
            m_en50607 = resource.get(CResource.STRING.STANDARD_50607);
            m_en50XXX = resource.get(CResource.STRING.STANDARD_50XXX);
            this.en50494.HeaderText = m_en50494;
            this.en50607.HeaderText = m_en50607;
            this.remap.HeaderText = "Remap";

            this.standard.ValueType = typeof(STANDARD);
            this.standard.DataSource = new List<KeyValuePair<STANDARD, string>> {
                new KeyValuePair<STANDARD, string>(STANDARD.EN50494, m_en50494),
                new KeyValuePair<STANDARD, string>(STANDARD.EN50607, m_en50607),
                new KeyValuePair<STANDARD, string>(STANDARD.EN50XXX, m_en50XXX) };
            this.standard.ValueMember = "Key";
            this.standard.DisplayMember = "Value";
            this.position.ValueType = typeof(POSITION);
            this.position.DataSource = Enum.GetValues(typeof(POSITION));
            this.polarization.ValueType = typeof(POLARIZATION);
            this.polarization.DataSource = Enum.GetValues(typeof(POLARIZATION));

            DataTable pins = new DataTable("dtPin");
            pins.Columns.Add("ID", typeof(int));
            pins.Columns.Add("Name", typeof(string));
            pins.Rows.Add(256, "None");
            for (int i = 0; i <= 255; i++)
                pins.Rows.Add(i, i.ToString());
            this.pin.DataSource = pins;
            this.pin.DisplayMember = "Name";
            this.pin.ValueMember = "ID";

            this.gridButtonPanel.Visible = false;
            this.Dock = DockStyle.Fill;
            this.grid.CellFormatting += new DataGridViewCellFormattingEventHandler(this.onCellFormatting);
            this.grid.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(this.onEditingControlShowing);
        }

        private void onEditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            var list = e.Control as ComboBox;
            if (list == null)
                return;
            // The list opens on the cell's own name, which Mono's combo cells do not select.
            list.SelectedIndex = list.FindStringExact(this.grid.CurrentCell.FormattedValue as string);
            list.SelectionChangeCommitted -= onChosen;
            list.SelectionChangeCommitted += onChosen;
        }

        /// <summary>
        /// A name chosen in a combo cell goes through onCellParsing into the cell's value at once:
        /// Mono's grid raises no CellParsing, and cannot turn a name into its value itself.
        /// </summary>
        private void onChosen(object sender, EventArgs e)
        {
            var list = (ComboBox)sender;
            DataGridViewCell cell = this.grid.CurrentCell;
            var parsing = new DataGridViewCellParsingEventArgs(cell.RowIndex, cell.ColumnIndex, list.GetItemText(list.SelectedItem), cell.ValueType, cell.InheritedStyle);
            onCellParsing(this.grid, parsing);
            if (!parsing.ParsingApplied)
                return;
            this.grid.CancelEdit();
            cell.Value = parsing.Value;
        }

        /// <summary>
        /// From the items of a combo cell's DataSource (or its column's): the value of the item named
        /// key when fromDisplay, else the name of the item whose value is key; null when none is.
        /// Mono's combo cells map neither way themselves.
        /// </summary>
        private object comboItem(int column, int row, object key, bool fromDisplay)
        {
            var cell = this.grid[column, row] as DataGridViewComboBoxCell;
            var owner = this.grid.Columns[column] as DataGridViewComboBoxColumn;
            if (cell == null || owner == null)
                return null;
            object source = cell.DataSource ?? owner.DataSource;
            string display = string.IsNullOrEmpty(cell.DisplayMember) ? owner.DisplayMember : cell.DisplayMember;
            string value = string.IsNullOrEmpty(cell.ValueMember) ? owner.ValueMember : cell.ValueMember;
            if (source == null || string.IsNullOrEmpty(display) || string.IsNullOrEmpty(value))
                return null;
            foreach (object item in (IList)ListBindingHelper.GetList(source))
            {
                PropertyDescriptorCollection members = TypeDescriptor.GetProperties(item);
                object shown = members[display].GetValue(item), held = members[value].GetValue(item);
                if (object.Equals(fromDisplay ? shown : held, key))
                    return fromDisplay ? held : shown;
            }
            return null;
        }

        /// <summary>Combo cells show the name of their value.</summary>
        private void onCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0 || e.Value == null)
                return;
            object name = comboItem(e.ColumnIndex, e.RowIndex, e.Value, false);
            if (name != null)
            {
                e.Value = name;
                e.FormattingApplied = true;
            }
        }

        /// <summary>
        /// Frequencies and transponders, bandwidths and powers take '.' or ',' as decimal separator;
        /// a combo cell takes the value of the name chosen.
        /// </summary>
        private void onCellParsing(object sender, DataGridViewCellParsingEventArgs e)
        {
            int column = e.ColumnIndex;
            string text = e.Value as string;
            if (text == null)
                return;
            object chosen = comboItem(column, e.RowIndex, text, true);
            if (chosen != null)
            {
                e.Value = chosen;
                e.ParsingApplied = true;
                return;
            }
            text = text.Trim().Replace(',', '.');
            if (column == this.frequency.Index || column == this.transponder.Index)
            {
                decimal value;
                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out value))
                {
                    e.Value = value;
                    e.ParsingApplied = true;
                }
            }
            else if (column == this.bandwidth.Index || column == this.power.Index)
            {
                decimal value;
                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out value))
                {
                    e.Value = (int)value;
                    e.ParsingApplied = true;
                }
            }
        }
    }
}
