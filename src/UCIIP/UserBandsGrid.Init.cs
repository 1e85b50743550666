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
            foreach (DataGridViewComboBoxColumn column in new[] { this.standard, this.remap, this.agc, this.pin })
                column.CellTemplate = new ComboCell();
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
        }

        /// <summary>
        /// Combo cell whose chosen text goes through the grid's onCellParsing first, as the grid's
        /// CellParsing does on .NET: Mono's grid raises no CellParsing.
        /// </summary>
        private class ComboCell : DataGridViewComboBoxCell
        {
            public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
            {
                var e = new DataGridViewCellParsingEventArgs(RowIndex, ColumnIndex, formattedValue, ValueType, cellStyle);
                ((UserBandsGrid)DataGridView.Parent.Parent).onCellParsing(DataGridView, e);
                return e.ParsingApplied ? e.Value : base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
            }
        }

        /// <summary>
        /// The other member of a combo cell's item whose member "from" equals key, from the cell's
        /// DataSource (or its column's), or null: Mono's combo cells map neither way themselves.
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
