/*
 * A Panel that shows one editable grid row per DB_DEV_Config item and forwards an Add / Remove
 * Channels request to its owner. InitializeComponent builds the fourteen columns, each tied to a
 * property by DataPropertyName; PostInit then styles them and hooks the grid events, so it has to
 * run after InitializeComponent. setDataSource binds the grid straight to an array, replacing the
 * designer's bindingSource as the grid's source. fillAgcCombo fills the AGC column's drop-down
 * with a list of stepped levels. The button click raises ChannelCmdEvent with the stored output
 * index.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Drawing;

using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;


namespace UCIIP
{
    public partial class UserBandsGrid : Panel
    {
        #region Event Delegate - Models
        public delegate void ChannelCmdEventHandler(ChannelCmd cmd, int outputIdx);
        public event ChannelCmdEventHandler ChannelCmdEvent;
        /// <summary>
        /// Skips the call when nothing has subscribed, so raising with no listeners does nothing.
        /// </summary>
        protected void raise_ChannelCmdEvent(ChannelCmd value0, int value1)
        { if (ChannelCmdEvent != null) { ChannelCmdEvent(value0, value1); } }
        #endregion

        #region Public Callable Methods
        /// <summary>
        /// Keeps the array in m_dataSource and makes it the grid's DataSource. The grid then reads
        /// rows straight from the array rather than through bindingSource.
        /// </summary>
        public void setDataSource(DB_DEV_Config[] dataSource)
        {
            m_dataSource = dataSource;

            // bind to current selected output ...
            this.grid.SuspendLayout();
            this.grid.DataSource = m_dataSource; // bind to current output
            this.grid.ResumeLayout();
        }

        /// <summary>
        /// Builds the AGC column's list from the lowest value (maxExtAgc) to maxAgc in steps of
        /// step. Each row shows "lhs -&gt; rhs dBm", where rhs = lhs + average. With step 2.0 and
        /// average 0, the list runs -75, -73 … -15, which is 31 rows. If the start is above maxAgc,
        /// the table stays empty.
        /// </summary>
        public void fillAgcCombo(decimal average, decimal step, int extRange, bool absoluteValues)
        {
            DataTable     dt = new DataTable("dtAgc");
            dt.Columns.Add("ID", typeof(decimal));
            dt.Columns.Add("Name", typeof(String));

            decimal   minExtAgc, maxExtAgc;
            decimal   minAgc, maxAgc;
            int       multNeg = -1;
            int       dataType;
            DataRow   drow;

            // Default bounds, for any step other than 0.1 or 2.0. With extRange 10 and average 0,
            // the list starts at -(0+40) = -40 and ends at -(0+12) = -12.
            decimal extensionRange = (decimal)(extRange + 30);

            minExtAgc = average + extensionRange;
            maxExtAgc = (decimal)multNeg * minExtAgc;

            extensionRange = (decimal)(22 - extRange);

            minAgc = average + extensionRange;
            maxAgc = (decimal)multNeg * minAgc;

            dataType = 2; // Float
            if (step == (decimal)0.1) // fix range
            {
                int range;

                // With step 0.1 the bounds ignore average and sit evenly around zero. With
                // extRange 2, the list runs -6.0 to 6.0, which is 121 rows.
                dataType = 1;
                range = extRange + 4;
                maxExtAgc = (decimal)(0 - range);
                maxAgc = (decimal)range;
            } else if (step == (decimal)2.0) // regular
            {
                int   max, min;

                // dataType only picks the number format of the label: 0 uses the default ToString,
                // 1 uses one decimal, 2 uses two decimals.
                dataType = 0;

                max = 75;
                min = 15;

                minAgc = average + (decimal)min;
                maxAgc = (decimal)multNeg * minAgc;

                minExtAgc = average + (decimal)max;
                maxExtAgc = (decimal)multNeg * minExtAgc;
            }

            // Both branches build the same labels. They differ only in the value stored in ID: the
            // shifted value rhs here, the raw value lhs in the else branch.
            if (absoluteValues == true)
            {
                decimal curr;
                decimal lhs, rhs, test;

                curr = maxExtAgc;
                if (curr <= maxAgc)
                {
                    for (;;)
                    {
                        lhs = curr;
                        rhs = curr + average;

                        drow = dt.NewRow();
                        drow["ID"] = rhs;

                        switch (dataType)
                        {
                            case 0: drow["Name"] = lhs.ToString() + " -> " + rhs.ToString();      break;
                            case 1: drow["Name"] = lhs.ToString("0.0") + " -> " + rhs.ToString("0.0");  break;
                            case 2: drow["Name"] = lhs.ToString("0.00") + " -> " + rhs.ToString("0.00"); break;
                        } // end of switch ...
                        drow["Name"] = (string)drow["Name"] + " dBm";

                        dt.Rows.Add(drow);

                        // The current value is added before checking the next one. So the last row
                        // is the largest value that does not exceed maxAgc, and the first row is
                        // always added once curr <= maxAgc.
                        test = curr + step;
                        if (test > maxAgc)
                            break;

                        curr = test;
                    } // end of for ...
                }
            }
            else
            {
                decimal curr = maxExtAgc;
                if (curr <= maxAgc)
                {
                    for (;;)
                    {
                        decimal lhs, rhs, test;
                        lhs = curr;
                        rhs = curr + average;

                        drow = dt.NewRow();
                        drow["ID"] = lhs;


                        switch (dataType)
                        {
                            case 0: drow["Name"] = lhs.ToString() + " -> " + rhs.ToString();      break;
                            case 1: drow["Name"] = lhs.ToString("0.0") + " -> " + rhs.ToString("0.0");  break;
                            case 2: drow["Name"] = lhs.ToString("0.00") + " -> " + rhs.ToString("0.00"); break;
                        } // end of switch
                        drow["Name"] = (string)drow["Name"] + " dBm";

                        dt.Rows.Add(drow);

                        test = curr + step;
                        if (test > maxAgc)
                            break;

                        curr = test;
                    } // end for ...
                }
            } // end of if/else ...

            // DisplayMember shows the label in each cell, and ValueMember stores the decimal ID in
            // the bound AGC property.
            agc.DataSource = dt;
            this.agc.DisplayMember = "Name";
            this.agc.ValueMember = "ID";
        }
        #endregion

        #region Private class data
        /// <summary>
        /// m_outputIdx is the index passed with ChannelCmdEvent, and m_dataSource is the array the
        /// grid is bound to.
        /// </summary>
        protected int    m_outputIdx;
        protected DB_DEV_Config[] m_dataSource;
        protected string m_en50494;
        protected string m_en50607;
        protected string m_en50XXX;
        #endregion

        #region Controls
        public System.Windows.Forms.DataGridView grid;
        public System.Windows.Forms.DataGridViewTextBoxColumn channelizer;
        public System.Windows.Forms.DataGridViewComboBoxColumn standard;
        public System.Windows.Forms.DataGridViewTextBoxColumn en50494;
        public System.Windows.Forms.DataGridViewTextBoxColumn en50607;
        public System.Windows.Forms.DataGridViewComboBoxColumn remap;
        public System.Windows.Forms.DataGridViewTextBoxColumn frequency;
        public System.Windows.Forms.DataGridViewTextBoxColumn transponder;
        public System.Windows.Forms.DataGridViewComboBoxColumn position;
        public System.Windows.Forms.DataGridViewComboBoxColumn polarization;
        public System.Windows.Forms.DataGridViewTextBoxColumn bandwidth;
        public System.Windows.Forms.DataGridViewTextBoxColumn power;
        public System.Windows.Forms.DataGridViewComboBoxColumn agc;
        public System.Windows.Forms.DataGridViewComboBoxColumn pin;
        public System.Windows.Forms.DataGridViewImageColumn @checked;
        public System.Windows.Forms.BindingSource bindingSource;
        public System.Windows.Forms.Panel gridButtonPanel;
        public System.Windows.Forms.Button addRemButton;
        private System.Windows.Forms.Panel gridViewPanel;
        private System.ComponentModel.IContainer components;
        #endregion

        #region Initialization, Configure and Cleanup
        /// <summary>
        /// Uses the column fields that InitializeComponent creates, so it must be called after
        /// InitializeComponent.
        /// </summary>
        protected void PostInit()
        {
            int                      idx;
            DataGridViewColumn[]     columns;
            DataGridViewComboBoxColumn[] box;
            DataGridViewCellStyle    style;

            columns = new DataGridViewColumn[3]
                             {
                                 this.channelizer,
                                 this.en50494,
                                 this.en50607
                             };
            // A single style object is shared by the three read-only columns. It keeps them
            // ButtonFace-coloured even when selected, so they do not show the selection highlight.
            style = new DataGridViewCellStyle();
            style.BackColor = System.Drawing.SystemColors.ButtonFace;
            style.SelectionBackColor = System.Drawing.SystemColors.ButtonFace;
            style.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            for (idx = 0; idx < columns.Length; ++idx)
            {
                columns[idx].DefaultCellStyle = style;
            } // end of for ...

            box = new DataGridViewComboBoxColumn[5]
                             {
                                 this.standard,
                                 this.remap,
                                 this.position,
                                 this.polarization,
                                 this.pin
                             };
            for (idx = 0; idx < box.Length; ++idx)
            {
                // With ComboBox display style, the drop-down button shows at all times, not only
                // while the cell is being edited.
                box[idx].DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox;
            }

            // cell style for checkbox ...
            style = new DataGridViewCellStyle();
            style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            style.BackColor = SystemColors.ButtonFace;
            style.SelectionBackColor = SystemColors.ButtonFace;
            this.@checked.DefaultCellStyle = style;

            this.grid.CurrentCellDirtyStateChanged += new EventHandler(this.onCurrentCellDirtyStateChanged);
            this.grid.DataError += new DataGridViewDataErrorEventHandler(this.onDataError); ;
            this.grid.CellParsing += new DataGridViewCellParsingEventHandler(this.onCellParsing);

            // "0.0##" shows at least one decimal and up to three. MaxInputLength caps how many
            // characters can be typed into these cells.
            this.frequency.DefaultCellStyle.Format = "0.0##";
            this.frequency.MaxInputLength = 8;
            this.transponder.DefaultCellStyle.Format = "0.0##";
            this.transponder.MaxInputLength = 9;
        }

        /// <summary>
        /// With AutoGenerateColumns off, only the columns added here appear. Each one reads the
        /// DB_DEV_Config property named in its DataPropertyName.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.grid = new System.Windows.Forms.DataGridView();
            this.channelizer = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.standard = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.en50494 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.en50607 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.remap = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.frequency = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.transponder = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.position = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.polarization = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.bandwidth = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.power = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.agc = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.pin = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.@checked = new System.Windows.Forms.DataGridViewImageColumn();
            this.bindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.gridButtonPanel = new System.Windows.Forms.Panel();
            this.addRemButton = new System.Windows.Forms.Button();
            this.gridViewPanel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
            this.gridButtonPanel.SuspendLayout();
            this.gridViewPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // grid
            // 
            this.grid.AllowUserToResizeColumns = false;
            this.grid.AllowUserToResizeRows = false;
            this.grid.AutoGenerateColumns = false;
            this.grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.channelizer,
            this.standard,
            this.en50494,
            this.en50607,
            this.remap,
            this.frequency,
            this.transponder,
            this.position,
            this.polarization,
            this.bandwidth,
            this.power,
            this.agc,
            this.pin,
            this.@checked});
            this.grid.DataSource = this.bindingSource;
            this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.grid.Location = new System.Drawing.Point(0, 0);
            this.grid.MultiSelect = false;
            this.grid.Name = "grid";
            this.grid.RowHeadersVisible = false;
            this.grid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.grid.Size = new System.Drawing.Size(1616, 778);
            this.grid.TabIndex = 1;
            this.grid.MouseEnter += new System.EventHandler(this.onMouseCaptureChanged);
            // 
            // channelizer
            // 
            this.channelizer.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.channelizer.DataPropertyName = "Channelizer";
            this.channelizer.HeaderText = "Channel";
            this.channelizer.Name = "channelizer";
            this.channelizer.ReadOnly = true;
            this.channelizer.Width = 58;
            // 
            // standard
            // 
            this.standard.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.standard.DataPropertyName = "Standard";
            this.standard.HeaderText = "Standard";
            this.standard.Name = "standard";
            this.standard.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.standard.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.standard.Width = 96;
            // 
            // en50494
            // 
            this.en50494.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.en50494.DataPropertyName = "EN50494";
            this.en50494.Name = "en50494";
            this.en50494.ReadOnly = true;
            this.en50494.Width = 62;
            // 
            // en50607
            // 
            this.en50607.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.en50607.DataPropertyName = "EN50607";
            this.en50607.Name = "en50607";
            this.en50607.ReadOnly = true;
            this.en50607.Width = 62;
            // 
            // remap
            // 
            this.remap.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.remap.DataPropertyName = "Index";
            this.remap.Name = "remap";
            this.remap.Width = 62;
            // 
            // frequency
            // 
            this.frequency.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.frequency.DataPropertyName = "Frequency";
            this.frequency.HeaderText = "Frequency";
            this.frequency.Name = "frequency";
            this.frequency.Width = 64;
            // 
            // transponder
            // 
            this.transponder.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.transponder.DataPropertyName = "Transponder";
            this.transponder.HeaderText = "Transponder";
            this.transponder.Name = "transponder";
            this.transponder.Width = 74;
            // 
            // position
            // 
            this.position.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.position.DataPropertyName = "Position";
            this.position.HeaderText = "Position";
            this.position.Name = "position";
            this.position.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.position.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.position.Width = 69;
            // 
            // polarization
            // 
            this.polarization.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.polarization.DataPropertyName = "Polarization";
            this.polarization.HeaderText = "Polarization";
            this.polarization.Name = "polarization";
            this.polarization.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.polarization.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.polarization.Width = 98;
            // 
            // bandwidth
            // 
            this.bandwidth.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.bandwidth.DataPropertyName = "Bandwidth";
            this.bandwidth.HeaderText = "Bandwidth";
            this.bandwidth.Name = "bandwidth";
            this.bandwidth.Width = 66;
            // 
            // power
            // 
            this.power.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.power.DataPropertyName = "Power";
            this.power.HeaderText = "Power";
            this.power.Name = "power";
            this.power.Width = 62;
            // 
            // agc
            // 
            this.agc.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.agc.DataPropertyName = "AGC";
            this.agc.HeaderText = "AGC";
            this.agc.Name = "agc";
            this.agc.Width = 124;
            // 
            // pin
            // 
            this.pin.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.pin.DataPropertyName = "Pin";
            this.pin.HeaderText = "Pin";
            this.pin.Name = "pin";
            this.pin.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.pin.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.pin.Width = 46;
            // 
            // checked
            // 
            this.@checked.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.@checked.DataPropertyName = "Checked";
            this.@checked.HeaderText = "";
            this.@checked.Name = "checked";
            this.@checked.ReadOnly = true;
            this.@checked.Width = 18;
            // 
            // bindingSource
            // 
            this.bindingSource.AllowNew = true;
            this.bindingSource.DataSource = typeof(DB_DEV_Config);
            // 
            // gridButtonPanel
            // 
            this.gridButtonPanel.Controls.Add(this.addRemButton);
            this.gridButtonPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.gridButtonPanel.Location = new System.Drawing.Point(0, 0);
            this.gridButtonPanel.Margin = new System.Windows.Forms.Padding(0);
            this.gridButtonPanel.Name = "gridButtonPanel";
            this.gridButtonPanel.Size = new System.Drawing.Size(1616, 22);
            this.gridButtonPanel.TabIndex = 2;
            // 
            // addRemButton
            // 
            this.addRemButton.Location = new System.Drawing.Point(100, 0);
            this.addRemButton.Margin = new System.Windows.Forms.Padding(0);
            this.addRemButton.Name = "addRemButton";
            this.addRemButton.Size = new System.Drawing.Size(200, 20);
            this.addRemButton.TabIndex = 0;
            this.addRemButton.Text = " Add / Remove Channels ";
            this.addRemButton.UseVisualStyleBackColor = true;
            this.addRemButton.Click += new System.EventHandler(this.addRemButton_Click);
            // 
            // gridViewPanel
            // 
            this.gridViewPanel.Controls.Add(this.grid);
            this.gridViewPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridViewPanel.Location = new System.Drawing.Point(0, 26);
            this.gridViewPanel.Name = "gridViewPanel";
            this.gridViewPanel.Size = new System.Drawing.Size(1616, 778);
            this.gridViewPanel.TabIndex = 3;
            // 
            // UserBandsGrid
            // 
            this.Controls.Add(this.gridViewPanel);
            this.Controls.Add(this.gridButtonPanel);
            this.Name = "UserBandsGrid";
            this.Size = new System.Drawing.Size(1616, 804);
            this.MouseEnter += new System.EventHandler(this.onMouseCaptureChanged);
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
            this.gridButtonPanel.ResumeLayout(false);
            this.gridViewPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The finally block makes sure base.Dispose still runs if disposing the components
        /// container throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.releaseComponents();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
                base.Dispose(disposing); 
        }

        private void releaseComponents()
        {
            // Disposing the container also disposes bindingSource, which was created with the
            // container.
            if (this.components != null)
                ((IDisposable)this.components).Dispose();
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Commits a combo-box choice as soon as it changes, so the bound value updates without
        /// leaving the cell. Only cells whose exact type is DataGridViewComboBoxCell are committed
        /// early; text cells still commit when the user leaves them.
        /// </summary>
        private void onCurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            DataGridViewCell cell = this.grid.CurrentCell;
            if (cell != null)
            {
                if ((this.grid.IsCurrentCellDirty == true) && (cell.GetType() == typeof(DataGridViewComboBoxCell)))
                {
                    this.grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            }
        }

        /// <summary>
        /// Handling DataError stops the grid's default error dialog. Instead, the grid name, column
        /// and row are written to the console.
        /// </summary>
        private void onDataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            System.Console.WriteLine("{0}: column({1}) row({2})", grid.Name, e.ColumnIndex, e.RowIndex);
        }

        private void addRemButton_Click(object sender, EventArgs e)
        {
            // Passes whatever index m_outputIdx holds when the click happens.
            raise_ChannelCmdEvent(ChannelCmd.ADD_REM_CHANNEL, m_outputIdx);
        }

        /// <summary>
        /// Hooked to MouseEnter on both the grid and the panel. Moving the pointer over either one
        /// gives the grid keyboard focus.
        /// </summary>
        private void onMouseCaptureChanged(object sender, System.EventArgs e)
        {
            this.grid.Focus();
        }
        #endregion

    }
}
