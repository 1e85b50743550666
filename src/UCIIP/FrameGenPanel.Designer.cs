namespace UCIIP
{
    partial class FrameGenPanel
    {
        private System.Windows.Forms.SplitContainer splitContainer;
		private System.Windows.Forms.TableLayoutPanel framesLayoutPanel;

		private System.Windows.Forms.CheckedListBox filter;
		private System.Windows.Forms.ListBox frames;
		private System.Windows.Forms.PropertyGrid propertyGrid;
		protected System.Windows.Forms.Panel bottomPanel;
		
		private System.Windows.Forms.FlowLayoutPanel manualCtrlPanel;
		private System.Windows.Forms.CheckBox manual;
		private System.Windows.Forms.GroupBox voltageGroupBox;
		private System.Windows.Forms.RadioButton toggle;
		private System.Windows.Forms.RadioButton V18to13;
		private System.Windows.Forms.RadioButton V13to18;
		private System.Windows.Forms.RadioButton nonToggle;
		private System.Windows.Forms.GroupBox groupFrameSizes;
		private System.Windows.Forms.Label labelSend;
		private System.Windows.Forms.NumericUpDown sendBytes;
		private System.Windows.Forms.Label labelReceive;
		private System.Windows.Forms.NumericUpDown receiveBytes;
		private System.Windows.Forms.Button crc;

		private System.Windows.Forms.FlowLayoutPanel sendBuffer;
		private System.Windows.Forms.RichTextBox receiveBuffer;
		
		private System.Windows.Forms.Button send;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region Component Designer generated code

		private byte[] SendBuffer
		{
			get
			{
				int n, length = (int)sendBytes.Value;
				byte[] buffer = new byte[length];
				for (n=0; n<length; n++) {
					int i;
					if (int.TryParse(m_textBox[n].Text, System.Globalization.NumberStyles.AllowHexSpecifier, null, out i) == false || (i & ~0xFF) != 0) break;
					buffer[n] = (byte)i;
				}
				if (n < length) { receiveBuffer.Text = "Invalid Frame"; return null; }
				return buffer;
			}
		}

        private void InitializeComponent()
        {
			// Create Sub components
            this.splitContainer = new System.Windows.Forms.SplitContainer();
			this.framesLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.filter = new System.Windows.Forms.CheckedListBox();
			this.frames = new System.Windows.Forms.ListBox();
			this.propertyGrid = new System.Windows.Forms.PropertyGrid();
			this.bottomPanel = new System.Windows.Forms.Panel();
			this.receiveBuffer = new System.Windows.Forms.RichTextBox();
			this.sendBuffer = new System.Windows.Forms.FlowLayoutPanel();
			this.send = new System.Windows.Forms.Button();
			this.manualCtrlPanel = new System.Windows.Forms.FlowLayoutPanel();
			this.manual = new System.Windows.Forms.CheckBox();
			this.groupFrameSizes = new System.Windows.Forms.GroupBox();
			this.receiveBytes = new System.Windows.Forms.NumericUpDown();
			this.labelReceive = new System.Windows.Forms.Label();
			this.labelSend = new System.Windows.Forms.Label();
			this.sendBytes = new System.Windows.Forms.NumericUpDown();
			this.voltageGroupBox = new System.Windows.Forms.GroupBox();
			this.V18to13 = new System.Windows.Forms.RadioButton();
			this.V13to18 = new System.Windows.Forms.RadioButton();
			this.toggle = new System.Windows.Forms.RadioButton();
			this.nonToggle = new System.Windows.Forms.RadioButton();
			this.crc = new System.Windows.Forms.Button();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.framesLayoutPanel.SuspendLayout();
			this.bottomPanel.SuspendLayout();
			this.manualCtrlPanel.SuspendLayout();
			this.groupFrameSizes.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.receiveBytes)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sendBytes)).BeginInit();
			this.voltageGroupBox.SuspendLayout();
			this.SuspendLayout();
			// Configure Components
			//
			// splitContainer
			//
			this.splitContainer.BackColor = System.Drawing.SystemColors.ControlDark;
			this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer.Location = new System.Drawing.Point(2, 2);
			this.splitContainer.Name = "splitContainer";
			//
			// splitContainer.Panel1
			//
			this.splitContainer.Panel1.BackColor = System.Drawing.SystemColors.Control;
			this.splitContainer.Panel1.Controls.Add(this.framesLayoutPanel);
			//
			// splitContainer.Panel2
			//
			this.splitContainer.Panel2.BackColor = System.Drawing.SystemColors.Control;
			this.splitContainer.Panel2.Controls.Add(this.propertyGrid);
			this.splitContainer.Panel2.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.splitContainer.Size = new System.Drawing.Size(1137, 537);
			this.splitContainer.SplitterDistance = 599;
			this.splitContainer.TabIndex = 0;
			this.framesLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			//
			// framesLayoutPanel
			//
			this.framesLayoutPanel.ColumnCount = 2;
			this.framesLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 30F));
			this.framesLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 70F));
			this.framesLayoutPanel.Controls.Add(this.filter, 0, 0);
			this.framesLayoutPanel.Controls.Add(this.frames, 1, 0);
			this.framesLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.framesLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.framesLayoutPanel.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
			this.framesLayoutPanel.Name = "framesLayoutPanel";
			this.framesLayoutPanel.RowCount = 1;
			this.framesLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.framesLayoutPanel.Size = new System.Drawing.Size(599, 537);
			this.framesLayoutPanel.TabIndex = 0;
			//
			// filter
			//
			this.filter.CheckOnClick = true;
			this.filter.Dock = System.Windows.Forms.DockStyle.Fill;
			this.filter.FormattingEnabled = true;
			this.filter.IntegralHeight = false;
			this.filter.Location = new System.Drawing.Point(3, 3);
			this.filter.Name = "filter";
			this.filter.Size = new System.Drawing.Size(173, 531);
			this.filter.TabIndex = 0;
			//
			// frames
			//
			this.frames.Dock = System.Windows.Forms.DockStyle.Fill;
			this.frames.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.frames.FormattingEnabled = true;
			this.frames.IntegralHeight = false;
			this.frames.ItemHeight = 16;
			this.frames.Location = new System.Drawing.Point(182, 3);
			this.frames.Name = "frames";
			this.frames.Size = new System.Drawing.Size(414, 531);
			this.frames.TabIndex = 1;
			//
			// propertyGrid
			//
			this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.propertyGrid.Location = new System.Drawing.Point(2, 2);
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.Size = new System.Drawing.Size(530, 533);
			this.propertyGrid.TabIndex = 2;
			//
			// bottomPanel
			//
			this.bottomPanel.AutoSize = true;
			this.bottomPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.bottomPanel.Controls.Add(this.receiveBuffer);
			this.bottomPanel.Controls.Add(this.sendBuffer);
			this.bottomPanel.Controls.Add(this.send);
			this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.bottomPanel.Location = new System.Drawing.Point(2, 600);
			this.bottomPanel.Name = "bottomPanel";
			this.bottomPanel.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.bottomPanel.Size = new System.Drawing.Size(1137, 64);
			this.bottomPanel.TabIndex = 3;
			//
			// receiveBuffer
			//
			this.receiveBuffer.BackColor = System.Drawing.SystemColors.Control;
			this.receiveBuffer.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.receiveBuffer.Location = new System.Drawing.Point(2, 22);
			this.receiveBuffer.MinimumSize = new System.Drawing.Size(0, 16);
			this.receiveBuffer.Name = "receiveBuffer";
			this.receiveBuffer.ReadOnly = true;
			this.receiveBuffer.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
			this.receiveBuffer.Size = new System.Drawing.Size(1062, 40);
			this.receiveBuffer.TabIndex = 4;
			this.receiveBuffer.Text = "";
			//
			// sendBuffer
			//
			this.sendBuffer.AutoSize = true;
			this.sendBuffer.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.sendBuffer.Dock = System.Windows.Forms.DockStyle.Top;
			this.sendBuffer.Location = new System.Drawing.Point(2, 2);
			this.sendBuffer.MinimumSize = new System.Drawing.Size(60, 20);
			this.sendBuffer.Name = "sendBuffer";
			this.sendBuffer.Size = new System.Drawing.Size(1062, 20);
			this.sendBuffer.TabIndex = 5;
			this.send.AutoSize = true;
			this.send.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.send.Dock = System.Windows.Forms.DockStyle.Right;
			this.send.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.send.Location = new System.Drawing.Point(1064, 2);
			this.send.Margin = new System.Windows.Forms.Padding(10, 10, 10, 10);
			this.send.Name = "send";
			this.send.Padding = new System.Windows.Forms.Padding(5, 5, 5, 5);
			this.send.Size = new System.Drawing.Size(71, 60);
			this.send.TabIndex = 6;
			this.send.Text = "Send";
			this.send.UseVisualStyleBackColor = true;
			//
			// manualCtrlPanel
			//
			this.manualCtrlPanel.AutoSize = true;
			this.manualCtrlPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.manualCtrlPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.manualCtrlPanel.Controls.Add(this.manual);
			this.manualCtrlPanel.Controls.Add(this.groupFrameSizes);
			this.manualCtrlPanel.Controls.Add(this.voltageGroupBox);
			this.manualCtrlPanel.Controls.Add(this.crc);
			this.manualCtrlPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.manualCtrlPanel.Location = new System.Drawing.Point(2, 539);
			this.manualCtrlPanel.Name = "manualCtrlPanel";
			this.manualCtrlPanel.Size = new System.Drawing.Size(1137, 61);
			this.manualCtrlPanel.TabIndex = 1;
			//
			// manual
			//
			this.manual.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left)));
			this.manual.AutoSize = true;
			this.manual.Location = new System.Drawing.Point(6, 3);
			this.manual.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
			this.manual.Name = "manual";
			this.manual.Size = new System.Drawing.Size(96, 51);
			this.manual.TabIndex = 0;
			this.manual.Text = "Manual control";
			this.manual.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.manual.UseVisualStyleBackColor = true;
			//
			// groupFrameSizes
			//
			this.groupFrameSizes.AutoSize = true;
			this.groupFrameSizes.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.groupFrameSizes.Controls.Add(this.receiveBytes);
			this.groupFrameSizes.Controls.Add(this.labelReceive);
			this.groupFrameSizes.Controls.Add(this.labelSend);
			this.groupFrameSizes.Controls.Add(this.sendBytes);
			this.groupFrameSizes.Enabled = false;
			this.groupFrameSizes.Location = new System.Drawing.Point(111, 1);
			this.groupFrameSizes.Margin = new System.Windows.Forms.Padding(6, 1, 1, 1);
			this.groupFrameSizes.Name = "groupFrameSizes";
			this.groupFrameSizes.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
			this.groupFrameSizes.Size = new System.Drawing.Size(224, 51);
			this.groupFrameSizes.TabIndex = 3;
			this.groupFrameSizes.TabStop = false;
			this.groupFrameSizes.Text = "Frames sizes";
			//
			// receiveBytes
			//
			this.receiveBytes.AutoSize = true;
			this.receiveBytes.Location = new System.Drawing.Point(168, 18);
			this.receiveBytes.Margin = new System.Windows.Forms.Padding(3, 0, 15, 0);
			this.receiveBytes.Name = "receiveBytes";
			this.receiveBytes.Size = new System.Drawing.Size(41, 20);
			this.receiveBytes.TabIndex = 7;
			//
			// labelReceive
			//
			this.labelReceive.AutoSize = true;
			this.labelReceive.Location = new System.Drawing.Point(115, 21);
			this.labelReceive.Margin = new System.Windows.Forms.Padding(3, 3, 3, 3);
			this.labelReceive.Name = "labelReceive";
			this.labelReceive.Size = new System.Drawing.Size(47, 13);
			this.labelReceive.TabIndex = 1;
			this.labelReceive.Text = "Receive";
			//
			// labelSend
			//
			this.labelSend.AutoSize = true;
			this.labelSend.Location = new System.Drawing.Point(20, 21);
			this.labelSend.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.labelSend.Name = "labelSend";
			this.labelSend.Size = new System.Drawing.Size(32, 13);
			this.labelSend.TabIndex = 0;
			this.labelSend.Text = "Send";
			//
			// sendBytes
			//
			this.sendBytes.AutoSize = true;
			this.sendBytes.Location = new System.Drawing.Point(58, 18);
			this.sendBytes.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
			this.sendBytes.Name = "sendBytes";
			this.sendBytes.Size = new System.Drawing.Size(42, 20);
			this.sendBytes.TabIndex = 3;
			//
			// voltageGroupBox
			//
			this.voltageGroupBox.AutoSize = true;
			this.voltageGroupBox.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.voltageGroupBox.Controls.Add(this.V18to13);
			this.voltageGroupBox.Controls.Add(this.V13to18);
			this.voltageGroupBox.Controls.Add(this.toggle);
			this.voltageGroupBox.Controls.Add(this.nonToggle);
			this.voltageGroupBox.Enabled = false;
			this.voltageGroupBox.Location = new System.Drawing.Point(342, 1);
			this.voltageGroupBox.Margin = new System.Windows.Forms.Padding(6, 1, 1, 1);
			this.voltageGroupBox.Name = "voltageGroupBox";
			this.voltageGroupBox.Padding = new System.Windows.Forms.Padding(0, 6, 0, 0);
			this.voltageGroupBox.Size = new System.Drawing.Size(315, 55);
			this.voltageGroupBox.TabIndex = 1;
			this.voltageGroupBox.TabStop = false;
			this.voltageGroupBox.Text = "Voltage";
			//
			// V18to13
			//
			this.V18to13.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.V18to13.AutoSize = true;
			this.V18to13.Location = new System.Drawing.Point(159, 22);
			this.V18to13.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
			this.V18to13.MinimumSize = new System.Drawing.Size(40, 20);
			this.V18to13.Name = "V18to13";
			this.V18to13.Size = new System.Drawing.Size(78, 20);
			this.V18to13.TabIndex = 2;
			this.V18to13.Text = "18V -> 13V";
			this.V18to13.UseVisualStyleBackColor = true;
			//
			// V13to18
			//
			this.V13to18.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.V13to18.AutoSize = true;
			this.V13to18.Location = new System.Drawing.Point(75, 22);
			this.V13to18.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
			this.V13to18.MinimumSize = new System.Drawing.Size(40, 20);
			this.V13to18.Name = "V13to18";
			this.V13to18.Size = new System.Drawing.Size(78, 20);
			this.V13to18.TabIndex = 1;
			this.V13to18.Text = "13V -> 18V";
			this.V13to18.UseVisualStyleBackColor = true;
			//
			// toggle
			//
			this.toggle.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.toggle.AutoSize = true;
			this.toggle.Location = new System.Drawing.Point(12, 22);
			this.toggle.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
			this.toggle.MinimumSize = new System.Drawing.Size(40, 20);
			this.toggle.Name = "toggle";
			this.toggle.Size = new System.Drawing.Size(58, 20);
			this.toggle.TabIndex = 0;
			this.toggle.Text = "Toggle";
			this.toggle.UseVisualStyleBackColor = true;
			//
			// nonToggle
			//
			this.nonToggle.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.nonToggle.AutoSize = true;
			this.nonToggle.Location = new System.Drawing.Point(243, 22);
			this.nonToggle.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
			this.nonToggle.MinimumSize = new System.Drawing.Size(40, 20);
			this.nonToggle.Name = "nonToggle";
			this.nonToggle.Size = new System.Drawing.Size(69, 20);
			this.nonToggle.TabIndex = 3;
			this.nonToggle.TabStop = true;
			this.nonToggle.Text = "no toggle";
			this.nonToggle.UseVisualStyleBackColor = true;
			//
			// crc
			//
			this.crc.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.crc.AutoSize = true;
			this.crc.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.crc.Enabled = false;
			this.manualCtrlPanel.SetFlowBreak(this.crc, true);
			this.crc.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.crc.Location = new System.Drawing.Point(664, 24);
			this.crc.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
			this.crc.MaximumSize = new System.Drawing.Size(150, 40);
			this.crc.Name = "crc";
			this.crc.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.crc.Size = new System.Drawing.Size(107, 30);
			this.crc.TabIndex = 2;
			this.crc.Text = "Compute CRC";
			this.crc.UseVisualStyleBackColor = true;
			//
			// FrameGenPanel - Init
			//
			this.BackColor = System.Drawing.SystemColors.Control;
			this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			// Add Controls ...
			this.Controls.Add(this.splitContainer);
			this.Controls.Add(this.manualCtrlPanel);
			this.Controls.Add(this.bottomPanel);

			// Name
			this.Name = "FrameGenPanel";
			// Padding
			this.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
			// Size
			this.Size = new System.Drawing.Size(1141, 666);
			// Finalize
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			this.splitContainer.ResumeLayout(false);
			this.framesLayoutPanel.ResumeLayout(false);
			this.bottomPanel.ResumeLayout(false);
			this.bottomPanel.PerformLayout();
			this.manualCtrlPanel.ResumeLayout(false);
			this.manualCtrlPanel.PerformLayout();
			this.groupFrameSizes.ResumeLayout(false);
			this.groupFrameSizes.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.receiveBytes)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sendBytes)).EndInit();
			this.voltageGroupBox.ResumeLayout(false);
			this.voltageGroupBox.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
        #endregion

        #region Dispose

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (components != null) ((System.IDisposable)components).Dispose();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
        #endregion
    }
}
