using System;
using System.Collections.Generic;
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
        }

        /// <summary>Frequencies and transponders, bandwidths and powers take '.' or ',' as decimal separator.</summary>
        private void onCellParsing(object sender, DataGridViewCellParsingEventArgs e)
        {
            int column = e.ColumnIndex;
            string text = e.Value as string;
            if (text == null)
                return;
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
