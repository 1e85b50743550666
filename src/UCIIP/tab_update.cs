/*
 * Panel that writes a DSQ file to a device and checks the result. Choosing a file parses its
 * version info into progFirmware, dsqFileVerInfo and the read-only boxes. The Update button raises
 * onRequest with one composite request: enter programming, the file, leave programming. The last
 * step's completion starts a callback chain: onDsqFileSent requests a reset unless skipReset is
 * set, onDeviceRestarted requests a fast probe, and onDeviceProbed compares the device's versions
 * with those shown. Each callback moves itself to the UI thread before touching controls. Gang
 * mode hides the version controls and stops after the write with a yellow notice.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace UCIIP
{
    public class tab_update : Panel
    {
        public event RequestEventHandler onRequest;
        private Button updateButton;
        private RichTextBox fileNameTextBox;
        private RichTextBox statusTextBox;
        private Button browseButton;
        private CFileDialog openFileDialog;
        private Label filenameLabel;
        private Label firmwareVersionLabel;
        private Label databaseVersionLabel;
        private RichTextBox firmwareTextBox;
        private CheckBox crcCheckBox;
        private TableLayoutPanel tableLayoutTopPanel;
        private FlowLayoutPanel flowLayoutPanel1;
        private SplitContainer splitContainer1;
        private RichTextBox databaseTextBox;

        /// <summary>
        /// Set only through setGangMode and read on each visibility change, file parse, update and
        /// write completion.
        /// </summary>
        protected bool gangMode;
        /// <summary>
        /// Recomputed on every update; when true, the reset step is skipped and onDsqFileSent calls
        /// onDeviceRestarted directly.
        /// </summary>
        protected bool skipReset;
        /// <summary>
        /// Firmware value from the last parsed file, copied into the enter-programming request; 0
        /// when no file was parsed or its version info could not be read.
        /// </summary>
        protected UInt32 progFirmware;
        /// <summary>
        /// Version info of the last parsed file, or null; used to choose the OS for the CRC option.
        /// </summary>
        protected CDiseqcFile.VersionInfo dsqFileVerInfo;

        private System.ComponentModel.IContainer components;

        public tab_update()
        {
            gangMode = false;
            skipReset = false;
            progFirmware = 0;
            dsqFileVerInfo = null;

            InitializeComponent();
            openFileDialog = new CFileDialog();
        }
 
        /// <summary>
        /// On showing, re-parses the name box so the versions and the CRC option match the current
        /// file, and clears the status area.
        /// </summary>
        public void onTabVisibleChanged(bool visible)
        {
            Visible = visible;
            if (visible)
            {
                if (gangMode)
                {
                    firmwareVersionLabel.Visible = false;
                    databaseVersionLabel.Visible = false;
                    firmwareTextBox.Visible = false;
                    databaseTextBox.Visible = false;
                    crcCheckBox.Visible = false;
                }
                else
                {
                    firmwareVersionLabel.Visible = true;
                    databaseVersionLabel.Visible = true;
                    firmwareTextBox.Visible = true;
                    databaseTextBox.Visible = true;
                    crcCheckBox.Visible = true;
                    // Starts out disabled; onNewFile enables it only when the file's versions map
                    // to a known OS.
                    crcCheckBox.Enabled = false;

                    onNewFile(fileNameTextBox.Text);
                }
                BringToFront();

                Color defaultBackColor = Color.WhiteSmoke;
                statusTextBox.BackColor = defaultBackColor;
                statusTextBox.Text = "";
            }

            Invalidate();
        }

        /// <summary>
        /// Stores the flag only; the controls are shown or hidden at the next
        /// onTabVisibleChanged(true).
        /// </summary>
        public void setGangMode(bool gang)
        {
            gangMode = gang;
        }

          private void InitializeComponent()
          {
                        this.updateButton = new System.Windows.Forms.Button();
                        this.fileNameTextBox = new System.Windows.Forms.RichTextBox();
                        this.statusTextBox = new System.Windows.Forms.RichTextBox();
                        this.browseButton = new System.Windows.Forms.Button();
                        this.filenameLabel = new System.Windows.Forms.Label();
                        this.firmwareVersionLabel = new System.Windows.Forms.Label();
                        this.databaseVersionLabel = new System.Windows.Forms.Label();
                        this.firmwareTextBox = new System.Windows.Forms.RichTextBox();
                        this.databaseTextBox = new System.Windows.Forms.RichTextBox();
                        this.crcCheckBox = new System.Windows.Forms.CheckBox();
                        this.tableLayoutTopPanel = new System.Windows.Forms.TableLayoutPanel();
                        this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
                        this.splitContainer1 = new System.Windows.Forms.SplitContainer();
                        this.tableLayoutTopPanel.SuspendLayout();
                        this.flowLayoutPanel1.SuspendLayout();
                        this.splitContainer1.Panel1.SuspendLayout();
                        this.splitContainer1.Panel2.SuspendLayout();
                        this.splitContainer1.SuspendLayout();
                        this.SuspendLayout();
                        // 
                        // updateButton
                        // 
                        this.updateButton.AutoSize = true;
                        this.updateButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                        this.updateButton.Dock = System.Windows.Forms.DockStyle.Fill;
                        this.updateButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
                        this.updateButton.Location = new System.Drawing.Point(20, 0);
                        this.updateButton.Margin = new System.Windows.Forms.Padding(20);
                        this.updateButton.MinimumSize = new System.Drawing.Size(0, 50);
                        this.updateButton.Name = "updateButton";
                        this.updateButton.Size = new System.Drawing.Size(500, 487);
                        this.updateButton.TabIndex = 0;
                        this.updateButton.Text = "Update";
                        this.updateButton.UseVisualStyleBackColor = true;
                        this.updateButton.Click += new System.EventHandler(this.updateButton_Click);
                        // 
                        // fileNameTextBox
                        // 
                        this.fileNameTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
                        this.fileNameTextBox.Location = new System.Drawing.Point(20, 41);
                        this.fileNameTextBox.Margin = new System.Windows.Forms.Padding(20, 0, 0, 0);
                        this.fileNameTextBox.Multiline = false;
                        this.fileNameTextBox.Name = "fileNameTextBox";
                        this.fileNameTextBox.Size = new System.Drawing.Size(1049, 24);
                        this.fileNameTextBox.TabIndex = 0;
                        this.fileNameTextBox.Text = "";
                        this.fileNameTextBox.WordWrap = false;
                        // 
                        // statusTextBox
                        // 
                        this.statusTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
                        this.statusTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
                        this.statusTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
                        this.statusTextBox.Location = new System.Drawing.Point(10, 0);
                        this.statusTextBox.Margin = new System.Windows.Forms.Padding(0);
                        this.statusTextBox.MinimumSize = new System.Drawing.Size(0, 50);
                        this.statusTextBox.Name = "statusTextBox";
                        this.statusTextBox.ReadOnly = true;
                        this.statusTextBox.Size = new System.Drawing.Size(575, 487);
                        this.statusTextBox.TabIndex = 1;
                        this.statusTextBox.TabStop = false;
                        this.statusTextBox.Text = "";
                        // 
                        // browseButton
                        // 
                        this.browseButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                        this.browseButton.Dock = System.Windows.Forms.DockStyle.Fill;
                        this.browseButton.Location = new System.Drawing.Point(1074, 41);
                        this.browseButton.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
                        this.browseButton.MaximumSize = new System.Drawing.Size(100, 0);
                        this.browseButton.MinimumSize = new System.Drawing.Size(50, 0);
                        this.browseButton.Name = "browseButton";
                        this.browseButton.Size = new System.Drawing.Size(60, 24);
                        this.browseButton.TabIndex = 2;
                        this.browseButton.Text = "Browse";
                        this.browseButton.UseVisualStyleBackColor = true;
                        this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
                        // 
                        // filenameLabel
                        // 
                        this.filenameLabel.AutoSize = true;
                        this.filenameLabel.Dock = System.Windows.Forms.DockStyle.Top;
                        this.filenameLabel.Location = new System.Drawing.Point(20, 25);
                        this.filenameLabel.Margin = new System.Windows.Forms.Padding(20, 25, 0, 3);
                        this.filenameLabel.Name = "filenameLabel";
                        this.filenameLabel.Size = new System.Drawing.Size(1049, 13);
                        this.filenameLabel.TabIndex = 3;
                        this.filenameLabel.Text = "DiSEqC file to update";
                        // 
                        // firmwareVersionLabel
                        // 
                        this.firmwareVersionLabel.Location = new System.Drawing.Point(0, 0);
                        this.firmwareVersionLabel.Margin = new System.Windows.Forms.Padding(0);
                        this.firmwareVersionLabel.Name = "firmwareVersionLabel";
                        this.firmwareVersionLabel.Size = new System.Drawing.Size(102, 24);
                        this.firmwareVersionLabel.TabIndex = 4;
                        this.firmwareVersionLabel.Text = "Firmware version:";
                        this.firmwareVersionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                        // 
                        // databaseVersionLabel
                        // 
                        this.databaseVersionLabel.Location = new System.Drawing.Point(204, 0);
                        this.databaseVersionLabel.Margin = new System.Windows.Forms.Padding(0);
                        this.databaseVersionLabel.Name = "databaseVersionLabel";
                        this.databaseVersionLabel.Size = new System.Drawing.Size(102, 24);
                        this.databaseVersionLabel.TabIndex = 5;
                        this.databaseVersionLabel.Text = "Database version:";
                        this.databaseVersionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                        // 
                        // firmwareTextBox
                        // 
                        this.firmwareTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
                        this.firmwareTextBox.Location = new System.Drawing.Point(102, 0);
                        this.firmwareTextBox.Margin = new System.Windows.Forms.Padding(0);
                        this.firmwareTextBox.Multiline = false;
                        this.firmwareTextBox.Name = "firmwareTextBox";
                        this.firmwareTextBox.ReadOnly = true;
                        this.firmwareTextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
                        this.firmwareTextBox.Size = new System.Drawing.Size(102, 24);
                        this.firmwareTextBox.TabIndex = 6;
                        this.firmwareTextBox.TabStop = false;
                        this.firmwareTextBox.Text = "";
                        this.firmwareTextBox.WordWrap = false;
                        // 
                        // databaseTextBox
                        // 
                        this.flowLayoutPanel1.SetFlowBreak(this.databaseTextBox, true);
                        this.databaseTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
                        this.databaseTextBox.Location = new System.Drawing.Point(306, 0);
                        this.databaseTextBox.Margin = new System.Windows.Forms.Padding(0);
                        this.databaseTextBox.Multiline = false;
                        this.databaseTextBox.Name = "databaseTextBox";
                        this.databaseTextBox.ReadOnly = true;
                        this.databaseTextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
                        this.databaseTextBox.Size = new System.Drawing.Size(102, 24);
                        this.databaseTextBox.TabIndex = 7;
                        this.databaseTextBox.TabStop = false;
                        this.databaseTextBox.Text = "";
                        this.databaseTextBox.WordWrap = false;
                        // 
                        // crcCheckBox
                        // 
                        this.crcCheckBox.Location = new System.Drawing.Point(20, 29);
                        this.crcCheckBox.Margin = new System.Windows.Forms.Padding(20, 5, 0, 5);
                        this.crcCheckBox.MinimumSize = new System.Drawing.Size(0, 20);
                        this.crcCheckBox.Name = "crcCheckBox";
                        this.crcCheckBox.Size = new System.Drawing.Size(529, 20);
                        this.crcCheckBox.TabIndex = 8;
                        this.crcCheckBox.Text = "Verify flash sectors CRC before write.";
                        this.crcCheckBox.UseVisualStyleBackColor = true;
                        // 
                        // tableLayoutTopPanel
                        // 
                        this.tableLayoutTopPanel.ColumnCount = 2;
                        this.tableLayoutTopPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
                        this.tableLayoutTopPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                        this.tableLayoutTopPanel.Controls.Add(this.flowLayoutPanel1, 0, 2);
                        this.tableLayoutTopPanel.Controls.Add(this.filenameLabel, 0, 0);
                        this.tableLayoutTopPanel.Controls.Add(this.browseButton, 1, 1);
                        this.tableLayoutTopPanel.Controls.Add(this.fileNameTextBox, 0, 1);
                        this.tableLayoutTopPanel.Dock = System.Windows.Forms.DockStyle.Top;
                        this.tableLayoutTopPanel.Location = new System.Drawing.Point(0, 0);
                        this.tableLayoutTopPanel.Name = "tableLayoutTopPanel";
                        this.tableLayoutTopPanel.RowCount = 3;
                        this.tableLayoutTopPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
                        this.tableLayoutTopPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
                        this.tableLayoutTopPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
                        this.tableLayoutTopPanel.Size = new System.Drawing.Size(1139, 157);
                        this.tableLayoutTopPanel.TabIndex = 10;
                        // 
                        // flowLayoutPanel1
                        // 
                        this.flowLayoutPanel1.Controls.Add(this.firmwareVersionLabel);
                        this.flowLayoutPanel1.Controls.Add(this.firmwareTextBox);
                        this.flowLayoutPanel1.Controls.Add(this.databaseVersionLabel);
                        this.flowLayoutPanel1.Controls.Add(this.databaseTextBox);
                        this.flowLayoutPanel1.Controls.Add(this.crcCheckBox);
                        this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
                        this.flowLayoutPanel1.Location = new System.Drawing.Point(20, 75);
                        this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(20, 10, 0, 0);
                        this.flowLayoutPanel1.Name = "flowLayoutPanel1";
                        this.flowLayoutPanel1.Size = new System.Drawing.Size(1049, 82);
                        this.flowLayoutPanel1.TabIndex = 11;
                        // 
                        // splitContainer1
                        // 
                        this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
                        this.splitContainer1.Location = new System.Drawing.Point(0, 157);
                        this.splitContainer1.Name = "splitContainer1";
                        // 
                        // splitContainer1.Panel1
                        // 
                        this.splitContainer1.Panel1.Controls.Add(this.updateButton);
                        this.splitContainer1.Panel1.Padding = new System.Windows.Forms.Padding(20, 0, 10, 20);
                        // 
                        // splitContainer1.Panel2
                        // 
                        this.splitContainer1.Panel2.Controls.Add(this.statusTextBox);
                        this.splitContainer1.Panel2.Padding = new System.Windows.Forms.Padding(10, 0, 20, 20);
                        this.splitContainer1.Size = new System.Drawing.Size(1139, 507);
                        this.splitContainer1.SplitterDistance = 530;
                        this.splitContainer1.TabIndex = 11;
                        // 
                        // tab_update
                        // 
                        this.AutoSize = true;
                        this.BackColor = System.Drawing.SystemColors.Control;
                        this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
                        this.Controls.Add(this.splitContainer1);
                        this.Controls.Add(this.tableLayoutTopPanel);
                        this.Dock = System.Windows.Forms.DockStyle.Fill;
                        this.Size = new System.Drawing.Size(1141, 666);
                        this.tableLayoutTopPanel.ResumeLayout(false);
                        this.tableLayoutTopPanel.PerformLayout();
                        this.flowLayoutPanel1.ResumeLayout(false);
                        this.splitContainer1.Panel1.ResumeLayout(false);
                        this.splitContainer1.Panel1.PerformLayout();
                        this.splitContainer1.Panel2.ResumeLayout(false);
                        this.splitContainer1.ResumeLayout(false);
                        this.ResumeLayout(false);

          }

        /// <summary>
        /// A null or empty name leaves all earlier state untouched. Otherwise state and boxes are
        /// cleared first, so a file whose version info cannot be read leaves progFirmware at 0,
        /// dsqFileVerInfo null and the CRC option off.
        /// </summary>
        protected void onNewFile(string filename)
        {
            if (filename != null && filename.Length != 0)
            {
                CDiseqcFile file = new CDiseqcFile(filename);
                CDiseqcFile.VersionInfo ver = new CDiseqcFile.VersionInfo();

                progFirmware = 0;
                dsqFileVerInfo = null;
                firmwareTextBox.Text = "";
                databaseTextBox.Text = "";
                crcCheckBox.Enabled = false;

                if (file != null && file.getVersionInfo(ver))
                {
                    progFirmware = ver.firmware;
                    dsqFileVerInfo = ver;

                    // In gang mode the values are still stored for the update request, but the
                    // boxes stay empty and the CRC option stays disabled.
                    if (!gangMode)
                    {
                        firmwareTextBox.Text = ver.firmwareVersion;
                        databaseTextBox.Text = ver.databaseVersion;
                        crcCheckBox.Enabled = Module1.getOsFromVersions(dsqFileVerInfo.firmware, dsqFileVerInfo.database) != OS.UNKNOWN;
                    }
                }

                // Unticks the box whenever it is disabled, so an update never sees a ticked box
                // for a file without a known OS.
                if (!crcCheckBox.Enabled)
                    crcCheckBox.Checked = false;
            }
        }

        /// <summary>
        /// Runs when the leave-programming step finishes. Outside gang mode, a non-zero ResultCode
        /// is reported as a write failure; on success a reset is requested, or the probe step
        /// begins directly when skipReset is set.
        /// </summary>
        protected void onDsqFileSent(CRequest req)
        {
            // Completion may arrive on another thread; Invoke re-runs this method on the UI thread
            // and blocks until it returns.
            if (this.InvokeRequired)
            {
                object[] args = { req };
                this.Invoke(new Action<CRequest>(onDsqFileSent), args);
            }
            else
            {
                // Gang mode ends the chain here without checking ResultCode or probing.
                if (gangMode)
                {
                    statusTextBox.Rtf = "{\\rtf1 {\\par\\qc {\\fs50\\b UPDATE DONE} " +
                        "\\par\\par\\b0\\qc Please note that each device must be tested individually.\\par} }";
                    Color yellowBackColor = Color.Yellow;
                    statusTextBox.BackColor = yellowBackColor;
                }
                else
                {
                    if (req.ResultCode == 0)
                    {
                        if (skipReset)
                        {
                            onDeviceRestarted(req);
                        }
                        else
                        {
                            statusTextBox.Rtf = "{\\rtf1\\par\\par {\\pard\\qc\\b0 " +
                                "Restarting...\\par}}";
                            CRequest reqToRestart = new CRequest(new CFrameReset());
                            // When the reset completes, the chain continues in onDeviceRestarted.
                            reqToRestart.Done = new Action<CRequest>(onDeviceRestarted);

                            // With no subscriber, nothing is sent and the status stays at
                            // Restarting.
                            if (onRequest != null)
                                onRequest(this, reqToRestart);
                        }
                    }
                    else
                    {
                        statusTextBox.Rtf = "{\\rtf1 {\\par\\qc {\\fs50\\b UPDATE FAILED} " +
                            "\\par\\par\\b0\\qc No acknowledge from device during write.\\par}}";
                        Color redBackColor = Color.Red;
                        statusTextBox.BackColor = redBackColor;
                    }
                }
            }
        }

        /// <summary>
        /// A failed reset is reported; otherwise a fast probe is sent, and its completion goes to
        /// onDeviceProbed.
        /// </summary>
        protected void onDeviceRestarted(CRequest req)
        {
            if (this.InvokeRequired)
            {
                object[] args = { req };
                this.Invoke(new Action<CRequest>(onDeviceRestarted), args);
            }
            else
            {
                if (req.ResultCode != 0)
                {
                    statusTextBox.Rtf = "{\\rtf1 {\\par\\qc {\\fs50\\b UPDATE FAILED} " +
                        "\\par\\par\\b0\\qc No acknowledge from device during restart.\\par}}";
                    Color redBackColor = Color.Red;
                    statusTextBox.BackColor = redBackColor;
                }
                else
                {
                    statusTextBox.Rtf = "{\\rtf1\\par\\par {\\pard\\qc\\b0 " +
                        "Checking...\\par}}";
                    CRequest reqToProbe = new CRequest(CRequest.TYPE.DEVICE_FAST_PROBE);
                    reqToProbe.Done = new Action<CRequest>(onDeviceProbed);

                    if (onRequest != null)
                        onRequest(this, reqToProbe);
                }
            }
        }

        /// <summary>
        /// Passes only if the probe answered and each non-empty version box equals the device's
        /// version formatted with '.' separators. An empty box is skipped, so a file with no
        /// readable versions passes on any device that answers.
        /// </summary>
        protected void onDeviceProbed(CRequest req)
        {
            if (this.InvokeRequired)
            {
                object[] args = { req };
                this.Invoke(new Action<CRequest>(onDeviceProbed), args);
            }
            else
            {
                CVersion.Probe probe = req.Probe;

                if (probe != null && probe.Answer)
                {
                    bool result = true;

                    string deviceFirmwareVersion = CStringConverter.firmware(probe.Firmware, '.');
                    string deviceDatabaseVersion = CStringConverter.firmware(req.Probe.Configuration, '.');

                    if (firmwareTextBox.Text.Length != 0)
                    {
                        result = (firmwareTextBox.Text == deviceFirmwareVersion);
                    }

                    // The database comparison runs only while the firmware comparison has not
                    // already failed.
                    if (result && databaseTextBox.Text.Length != 0)
                    {
                        result = (databaseTextBox.Text == deviceDatabaseVersion);
                    }

                    if (result)
                    {
                        statusTextBox.Rtf = "{\\rtf1 {\\par\\qc {\\fs50\\b PASSED} " +
                            "\\par\\par\\b0\\qc Please connect another device and press 'Update' again.\\par}}";
                        Color greenBackColor = Color.LimeGreen;
                        statusTextBox.BackColor = greenBackColor;
                    }
                    else
                    {
                        statusTextBox.Rtf = "{\\rtf1 {\\par\\qc {\\fs50\\b UPDATE FAILED} " +
                            "\\par\\par\\b0\\qc Firmware and database versions are not as expected.\\par}}";
                        Color redBackColor = Color.Red;
                        statusTextBox.BackColor = redBackColor;
                    }
                }
                else
                {
                    statusTextBox.Rtf = "{\\rtf1 {\\par\\qc {\\fs50\\b UPDATE FAILED} " +
                        "\\par\\par\\b0\\qc No acknowledge from device after restart.\\par}}";
                    Color redBackColor = Color.Red;
                    statusTextBox.BackColor = redBackColor;
                }
            }
        }
        /// <summary>
        /// Builds and sends one update. If CProbeFilter.load returns null, nothing is sent and the
        /// status keeps Please wait.
        /// </summary>
        private void updateButton_Click(object sender, EventArgs e)
        {
            statusTextBox.Rtf = "{\\rtf1\\par\\par {\\pard\\qc\\b0 Please wait...\\par}}";
            CRequest[] subreqs;

            Color statusTextBoxFlashColor = Color.WhiteSmoke;
            statusTextBox.BackColor = statusTextBoxFlashColor;

            CRequest file = CProbeFilter.load(fileNameTextBox.Text);
            CRequest reqEnterProg = new CRequest(CRequest.TYPE.PROGRAMMER_ENTER_PROG);

            if (file != null)
            {
                skipReset = false;

                if (gangMode)
                {
                    // Gang mode adds flag bits 0x4100 to the file's filters and skips both the CRC
                    // step and the skip-reset check.
                    file.addFlagForFilters(0x4100u);
                }
                else
                {
                    if (crcCheckBox.Checked)
                    {
                        CDiseqcFile.VersionInfo verInfo = dsqFileVerInfo;

                        // dsqFileVerInfo is null when the version info was not read, and then the
                        // CRC step is skipped.
                        if (verInfo != null)
                        {
                            new CSectorInfoList(Module1.getOsFromVersions(verInfo.firmware,
                                                                    verInfo.database)).getSectorsCRC(file);
                        }
                    }

                    CFilter lastFilter = file.getLastFilter();

                    // Bit 0x80 on the last filter sets skipReset; for example, Flag 0x81 gives
                    // 0x81 & 0x80 = 0x80, which is non-zero.
                    if (lastFilter != null && (lastFilter.Flag & 0x80u) != 0)
                    {
                        skipReset = true;
                    }
                }

                // progFirmware and dsqFileVerInfo come from the last onNewFile call, not from the
                // file loaded here.
                reqEnterProg.ProgFirmware = progFirmware;

                subreqs = new CRequest[] { reqEnterProg, 
                                                file, 
                                                new CRequest(CRequest.TYPE.PROGRAMMER_LEAVE_PROG, true) };
                // Only the leave-programming step carries a Done callback, so the result chain
                // starts after the whole sequence.
                subreqs[2].Done = new Action<CRequest>(onDsqFileSent);

                CRequest req = new CRequest(subreqs);
                if (onRequest != null)
                    onRequest(this, req);
            }
        }

        /// <summary>
        /// A cancelled dialog returns null and changes nothing. Otherwise the name is shown, stored
        /// as the dialog's previous choice and parsed.
        /// </summary>
        private void browseButton_Click(object sender, EventArgs e)
        {
            string filename = openFileDialog.open("Select DSQ File", CFileDialog.EXT.DSQ);
            if (filename != null)
            {
                fileNameTextBox.Text = filename;
                openFileDialog.Previous.name = filename;

                onNewFile(filename);
            }
        }

        /// <summary>
        /// Disposes the component container before the base panel; the finally block still disposes
        /// the base if that throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    disposeComponents();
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

        /// <summary>
        /// Disposes the designer container when one exists and skips a null one.
        /// </summary>
        private void disposeComponents()
        {
            IContainer container = this.components;
            if (container != null)
            {
                container.Dispose();
            }
        }
    }
}
