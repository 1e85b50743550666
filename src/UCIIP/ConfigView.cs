/*
 * Builds a WinForms configuration screen with a picture box and output buttons on the left, a
 * command-button panel, a status strip (item, configuration, firmware, DLNB) and a horizontal
 * split container whose two panels each show either a tab control or an output label. A Wires
 * control is created first and added after the designer controls. Whenever the splitter moves or
 * the client size changes, getHiCtrl and getLoCtrl compute the upper and lower endpoint
 * rectangles, and Wires.SetEndPoints receives them. Shared mode collapses the lower split panel
 * and also tells Wires.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Resources;

using System.Drawing;

namespace UCIIP
{
    public class ConfigView : Panel
    {
        /// <summary>
        /// Created in the constructor and updated by both resize handlers and SetSharedMode.
        /// </summary>
        protected Wires m_wires = null;
        #region Controls

        protected Label outLabel1;
        protected TabControl tabCtrl1;
        protected TabPage tab1Page1;
        protected TabPage tab1Page2;
        protected TabPage tab1SkyPage;
        protected TabPage tab1Page3;
        protected Label outLabel2;
        protected TabControl tabCtrl2;
        protected TabPage tab2Page1;
        protected TabPage tab2Page2;
        protected TabPage tab2SkyPage;
        protected TabPage tab2Page3;
        protected Panel cmdPanel;
        protected Button readOduBtn;
        protected Button sendProgrammerBtn;
        protected Button saveFileBtn;
        protected FlowLayoutPanel itemPanel;
        protected Label itemLabel;
        protected Label configLabel;
        protected Button send2OduBtn;
        protected PictureBox pictureBox;
        protected Button outputBtn0;
        protected Button outputBtn1;
        protected Button legacyIcon0;
        protected Button legacyIcon1;
        protected SplitContainer splitContainerR;
        protected Label dlnbStatus;
        protected Label fwLabel;
        #endregion

        private System.ComponentModel.Container components;

        public ConfigView()
        {
            // Created before InitializeComponent, so it already exists when the splitter and size
            // handlers wired up there are called.
            m_wires = new Wires();
            this.Dock = DockStyle.Fill;
            InitializeComponent();
            this.Controls.Add(m_wires);
        }

        /// <summary>
        /// Keeps the upper label and upper tab control mutually exclusive: exactly one of the pair
        /// is visible, and getHiCtrl picks its rectangle from the same flag.
        /// </summary>
        public void ShowOutput1Label(bool show)
        {
            outLabel1.Visible = show;
            tabCtrl1.Visible = !show;
        }
        public void ShowOutput2Label(bool show)
        {
            outLabel2.Visible = show;
            tabCtrl2.Visible = !show;
        }

        public void SetSharedMode(bool sm)
        {
            // Setting the same collapse state again is ignored, so a Panel2 shown meanwhile by
            // setConfig is expanded first; the split then lays out again.
            splitContainerR.Panel2Collapsed = !sm;
            splitContainerR.Panel2Collapsed = sm;
            m_wires.SetSharedMode(sm);
            // In shared mode only the upper panel stays open, so it must show its tab control
            // rather than the label.
            if (sm)
                ShowOutput1Label(false);
        }

        /// <summary>
        /// Renames only the first tab of both tab controls; passing false restores the designer
        /// text "Unicable".
        /// </summary>
        public void SetStaticMode(bool sm)
        {
            string txt = sm ? "Static" : "Unicable";
            tab1Page1.Text = txt;
            tab2Page1.Text = txt;
        }

        /// <summary>
        /// The label starts hidden and becomes visible on the first call; each field is printed in
        /// its default string form.
        /// </summary>
        public void SetDlnbStatus(DLNB_Status st)
        {
            dlnbStatus.Visible = true;
            string txt = string.Format("DLNB: Version: {0},  HWID: {1}, Updated: {2} ",
                    st.VersionID, st.HWID, st.UpdatedOnce);
            dlnbStatus.Text = txt;
        }

        /// <summary>
        /// Index 0 checks the upper tab control's Alignment page and 1 checks the lower one; any
        /// other index gives false.
        /// </summary>
        public bool IsAlignmentTab(int i)
        {
            if (i == 0)
                return tab1Page2.Visible;
            else
            if (i == 1)
                return tab2Page2.Visible;
            return false;
        }

        /// <summary>
        /// Guarded because the container may be null, in which case nothing is disposed.
        /// </summary>
        private void DisposeComponents()
        {
            System.ComponentModel.Container c = components;
            if (c != null)
                ((IDisposable)c).Dispose();
        }

        /// <summary>
        /// Uses outLabel1's bounds when the label is visible; otherwise it uses the whole of
        /// Panel1's location and size as the endpoint area.
        /// </summary>
        protected ControlPos getHiCtrl()
        {
            ControlPos ctrl = new ControlPos();
            if (outLabel1.Visible) {
                ctrl.Location = outLabel1.Location;
                ctrl.Location.Offset(splitContainerR.Panel1.Location);
                ctrl.Size = outLabel1.Size;
            } else {
                ctrl.Location = splitContainerR.Panel1.Location;
                ctrl.Size = splitContainerR.Panel1.Size;
            }
            return ctrl;
        }

        /// <summary>
        /// Works the same way as getHiCtrl, but for outLabel2 and Panel2.
        /// </summary>
        protected ControlPos getLoCtrl()
        {
            ControlPos ctrl = new ControlPos();
            if (outLabel2.Visible) {
                ctrl.Location = outLabel2.Location;
                ctrl.Location.Offset(splitContainerR.Panel2.Location);
                ctrl.Size = outLabel2.Size;
            } else {
                ctrl.Location = splitContainerR.Panel2.Location;
                ctrl.Size = splitContainerR.Panel2.Size;
            }
            return ctrl;
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabCtrl1 = new System.Windows.Forms.TabControl();
            this.tab1Page1 = new System.Windows.Forms.TabPage();
            this.tab1Page2 = new System.Windows.Forms.TabPage();
            this.tab1SkyPage = new System.Windows.Forms.TabPage();
            this.tab1Page3 = new System.Windows.Forms.TabPage();
            this.cmdPanel = new System.Windows.Forms.Panel();
            this.send2OduBtn = new System.Windows.Forms.Button();
            this.readOduBtn = new System.Windows.Forms.Button();
            this.sendProgrammerBtn = new System.Windows.Forms.Button();
            this.saveFileBtn = new System.Windows.Forms.Button();
            this.itemPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.dlnbStatus = new System.Windows.Forms.Label();
            this.configLabel = new System.Windows.Forms.Label();
            this.itemLabel = new System.Windows.Forms.Label();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.outputBtn0 = new System.Windows.Forms.Button();
            this.outputBtn1 = new System.Windows.Forms.Button();
            this.legacyIcon0 = new System.Windows.Forms.Button();
            this.legacyIcon1 = new System.Windows.Forms.Button();
            this.tabCtrl2 = new System.Windows.Forms.TabControl();
            this.tab2Page1 = new System.Windows.Forms.TabPage();
            this.tab2Page2 = new System.Windows.Forms.TabPage();
            this.tab2SkyPage = new System.Windows.Forms.TabPage();
            this.tab2Page3 = new System.Windows.Forms.TabPage();
            this.splitContainerR = new System.Windows.Forms.SplitContainer();
            this.outLabel1 = new System.Windows.Forms.Label();
            this.outLabel2 = new System.Windows.Forms.Label();
            this.fwLabel = new System.Windows.Forms.Label();
            this.tabCtrl1.SuspendLayout();
            this.cmdPanel.SuspendLayout();
            this.itemPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.tabCtrl2.SuspendLayout();
            this.splitContainerR.Panel1.SuspendLayout();
            this.splitContainerR.Panel2.SuspendLayout();
            this.splitContainerR.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabCtrl1
            // 
            this.tabCtrl1.Controls.Add(this.tab1Page1);
            this.tabCtrl1.Controls.Add(this.tab1Page2);
            this.tabCtrl1.Controls.Add(this.tab1SkyPage);
            this.tabCtrl1.Controls.Add(this.tab1Page3);
            this.tabCtrl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabCtrl1.Location = new System.Drawing.Point(0, 1);
            this.tabCtrl1.Margin = new System.Windows.Forms.Padding(0);
            this.tabCtrl1.Name = "tabCtrl1";
            this.tabCtrl1.SelectedIndex = 0;
            this.tabCtrl1.Size = new System.Drawing.Size(680, 246);
            this.tabCtrl1.TabIndex = 0;
            this.tabCtrl1.TabStop = false;
            // 
            // tab1Page1
            // 
            this.tab1Page1.Location = new System.Drawing.Point(4, 22);
            this.tab1Page1.Margin = new System.Windows.Forms.Padding(0);
            this.tab1Page1.Name = "tab1Page1";
            this.tab1Page1.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.tab1Page1.Size = new System.Drawing.Size(672, 220);
            this.tab1Page1.TabIndex = 0;
            this.tab1Page1.Text = "Unicable";
            this.tab1Page1.UseVisualStyleBackColor = true;
            // 
            // tab1Page2
            // 
            this.tab1Page2.Location = new System.Drawing.Point(4, 22);
            this.tab1Page2.Margin = new System.Windows.Forms.Padding(0);
            this.tab1Page2.Name = "tab1Page2";
            this.tab1Page2.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.tab1Page2.Size = new System.Drawing.Size(672, 220);
            this.tab1Page2.TabIndex = 1;
            this.tab1Page2.Text = "Alignment";
            this.tab1Page2.UseVisualStyleBackColor = true;
            // 
            // tab1SkyPage
            // 
            this.tab1SkyPage.Location = new System.Drawing.Point(4, 22);
            this.tab1SkyPage.Margin = new System.Windows.Forms.Padding(0);
            this.tab1SkyPage.Name = "tab1SkyPage";
            this.tab1SkyPage.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.tab1SkyPage.Size = new System.Drawing.Size(672, 220);
            this.tab1SkyPage.TabIndex = 2;
            this.tab1SkyPage.Text = "Sky";
            // 
            // tab1Page3
            // 
            this.tab1Page3.Location = new System.Drawing.Point(4, 22);
            this.tab1Page3.Name = "tab1Page3";
            this.tab1Page3.Size = new System.Drawing.Size(672, 220);
            this.tab1Page3.TabIndex = 2;
            this.tab1Page3.Text = "Graphical";
            this.tab1Page3.UseVisualStyleBackColor = true;
            // 
            // cmdPanel
            // 
            this.cmdPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdPanel.Controls.Add(this.send2OduBtn);
            this.cmdPanel.Controls.Add(this.readOduBtn);
            this.cmdPanel.Controls.Add(this.sendProgrammerBtn);
            this.cmdPanel.Controls.Add(this.saveFileBtn);
            this.cmdPanel.Location = new System.Drawing.Point(0, 472);
            this.cmdPanel.Name = "cmdPanel";
            this.cmdPanel.Size = new System.Drawing.Size(430, 63);
            this.cmdPanel.TabIndex = 1;
            // 
            // send2OduBtn
            // 
            this.send2OduBtn.Location = new System.Drawing.Point(220, 32);
            this.send2OduBtn.Name = "send2OduBtn";
            this.send2OduBtn.Size = new System.Drawing.Size(150, 23);
            this.send2OduBtn.TabIndex = 3;
            this.send2OduBtn.Text = "send to ODU";
            this.send2OduBtn.UseVisualStyleBackColor = true;
            // 
            // readOduBtn
            // 
            this.readOduBtn.Location = new System.Drawing.Point(36, 32);
            this.readOduBtn.Name = "readOduBtn";
            this.readOduBtn.Size = new System.Drawing.Size(150, 23);
            this.readOduBtn.TabIndex = 2;
            this.readOduBtn.Text = "Read from ODU";
            this.readOduBtn.UseVisualStyleBackColor = true;
            // 
            // sendProgrammerBtn
            // 
            this.sendProgrammerBtn.Location = new System.Drawing.Point(220, 3);
            this.sendProgrammerBtn.Name = "sendProgrammerBtn";
            this.sendProgrammerBtn.Size = new System.Drawing.Size(150, 23);
            this.sendProgrammerBtn.TabIndex = 1;
            this.sendProgrammerBtn.Text = "store in programmer";
            this.sendProgrammerBtn.UseVisualStyleBackColor = true;
            // 
            // saveFileBtn
            // 
            this.saveFileBtn.Location = new System.Drawing.Point(36, 3);
            this.saveFileBtn.Name = "saveFileBtn";
            this.saveFileBtn.Size = new System.Drawing.Size(150, 23);
            this.saveFileBtn.TabIndex = 0;
            this.saveFileBtn.Text = "save to file";
            this.saveFileBtn.UseVisualStyleBackColor = true;
            // 
            // itemPanel
            // 
            this.itemPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.itemPanel.Controls.Add(this.itemLabel);
            this.itemPanel.Controls.Add(this.configLabel);
            this.itemPanel.Controls.Add(this.fwLabel);
            this.itemPanel.Controls.Add(this.dlnbStatus);
            this.itemPanel.Location = new System.Drawing.Point(500, 5);
            this.itemPanel.Name = "itemPanel";
            this.itemPanel.Size = new System.Drawing.Size(680, 30);
            this.itemPanel.TabIndex = 3;
            // 
            // dlnbStatus
            // 
            this.dlnbStatus.AutoSize = true;
            this.dlnbStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.dlnbStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dlnbStatus.Location = new System.Drawing.Point(380, 9);
            this.dlnbStatus.Name = "dlnbStatus";
            this.dlnbStatus.Size = new System.Drawing.Size(300, 16);
            this.dlnbStatus.TabIndex = 2;
            this.dlnbStatus.Text = "DLNB";
            this.dlnbStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.dlnbStatus.Visible = false;
            // 
            // configLabel
            // 
            this.configLabel.AutoSize = true;
            this.configLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.configLabel.Location = new System.Drawing.Point(220, 9);
            this.configLabel.Name = "configLabel";
            this.configLabel.Size = new System.Drawing.Size(160, 16);
            this.configLabel.TabIndex = 1;
            this.configLabel.Text = "Configuration: 20.1.22.4";
            this.configLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // itemLabel
            // 
            this.itemLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.itemLabel.AutoSize = true;
            this.itemLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.itemLabel.Location = new System.Drawing.Point(10, 9);
            this.itemLabel.Name = "itemLabel";
            this.itemLabel.Size = new System.Drawing.Size(41, 16);
            this.itemLabel.TabIndex = 0;
            this.itemLabel.Text = "Item:";
            // 
            // fwLabel
            // 
            this.fwLabel.AutoSize = true;
            this.fwLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fwLabel.Location = new System.Drawing.Point(160, 9);
            this.fwLabel.Name = "fwLabel";
            this.fwLabel.Size = new System.Drawing.Size(80, 16);
            this.fwLabel.TabIndex = 3;
            this.fwLabel.Text = "FW: 20.10.22.04";
            this.fwLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pictureBox
            // 
            this.pictureBox.Location = new System.Drawing.Point(5, 60);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(400, 400);
            this.pictureBox.TabIndex = 4;
            this.pictureBox.TabStop = false;
            // 
            // outputBtn0
            // 
            this.outputBtn0.Location = new System.Drawing.Point(300, 191);
            this.outputBtn0.Name = "outputBtn0";
            this.outputBtn0.Size = new System.Drawing.Size(24, 24);
            this.outputBtn0.TabIndex = 5;
            this.outputBtn0.Text = "1";
            this.outputBtn0.UseVisualStyleBackColor = true;
            // 
            // outputBtn1
            // 
            this.outputBtn1.Location = new System.Drawing.Point(300, 319);
            this.outputBtn1.Name = "outputBtn1";
            this.outputBtn1.Size = new System.Drawing.Size(24, 24);
            this.outputBtn1.TabIndex = 6;
            this.outputBtn1.Text = "2";
            this.outputBtn1.UseVisualStyleBackColor = true;
            this.outputBtn1.Visible = false;
            // 
            // legacyIcon0
            // 
            this.legacyIcon0.FlatAppearance.BorderSize = 0;
            this.legacyIcon0.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.legacyIcon0.Location = new System.Drawing.Point(300, 215);
            this.legacyIcon0.Name = "legacyIcon0";
            this.legacyIcon0.Size = new System.Drawing.Size(27, 22);
            this.legacyIcon0.TabIndex = 1;
            this.legacyIcon0.TabStop = false;
            // 
            // legacyIcon1
            // 
            this.legacyIcon1.FlatAppearance.BorderSize = 0;
            this.legacyIcon1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.legacyIcon1.ForeColor = System.Drawing.SystemColors.Control;
            this.legacyIcon1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.legacyIcon1.Location = new System.Drawing.Point(300, 343);
            this.legacyIcon1.Name = "legacyIcon1";
            this.legacyIcon1.Size = new System.Drawing.Size(27, 22);
            this.legacyIcon1.TabIndex = 1;
            this.legacyIcon1.TabStop = false;
            // 
            // tabCtrl2
            // 
            this.tabCtrl2.Controls.Add(this.tab2Page1);
            this.tabCtrl2.Controls.Add(this.tab2Page2);
            this.tabCtrl2.Controls.Add(this.tab2SkyPage);
            this.tabCtrl2.Controls.Add(this.tab2Page3);
            this.tabCtrl2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabCtrl2.Location = new System.Drawing.Point(0, 3);
            this.tabCtrl2.Margin = new System.Windows.Forms.Padding(2);
            this.tabCtrl2.Name = "tabCtrl2";
            this.tabCtrl2.SelectedIndex = 0;
            this.tabCtrl2.Size = new System.Drawing.Size(680, 244);
            this.tabCtrl2.TabIndex = 4;
            this.tabCtrl2.TabStop = false;
            this.tabCtrl2.Visible = false;
            // 
            // tab2Page1
            // 
            this.tab2Page1.Location = new System.Drawing.Point(4, 22);
            this.tab2Page1.Margin = new System.Windows.Forms.Padding(0);
            this.tab2Page1.Name = "tab2Page1";
            this.tab2Page1.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.tab2Page1.Size = new System.Drawing.Size(672, 218);
            this.tab2Page1.TabIndex = 0;
            this.tab2Page1.Text = "Unicable";
            this.tab2Page1.UseVisualStyleBackColor = true;
            // 
            // tab2Page2
            // 
            this.tab2Page2.Location = new System.Drawing.Point(4, 22);
            this.tab2Page2.Margin = new System.Windows.Forms.Padding(0);
            this.tab2Page2.Name = "tab2Page2";
            this.tab2Page2.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.tab2Page2.Size = new System.Drawing.Size(672, 218);
            this.tab2Page2.TabIndex = 1;
            this.tab2Page2.Text = "Alignment";
            this.tab2Page2.UseVisualStyleBackColor = true;
            // 
            // tab2SkyPage
            // 
            this.tab2SkyPage.Location = new System.Drawing.Point(4, 22);
            this.tab2SkyPage.Margin = new System.Windows.Forms.Padding(0);
            this.tab2SkyPage.Name = "tab2SkyPage";
            this.tab2SkyPage.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.tab2SkyPage.Size = new System.Drawing.Size(672, 218);
            this.tab2SkyPage.TabIndex = 2;
            this.tab2SkyPage.Text = "Sky";
            // 
            // tab2Page3
            // 
            this.tab2Page3.Location = new System.Drawing.Point(4, 22);
            this.tab2Page3.Name = "tab2Page3";
            this.tab2Page3.Size = new System.Drawing.Size(672, 218);
            this.tab2Page3.TabIndex = 2;
            this.tab2Page3.Text = "Graphical";
            this.tab2Page3.UseVisualStyleBackColor = true;
            // 
            // splitContainerR
            // 
            this.splitContainerR.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainerR.BackColor = System.Drawing.SystemColors.ControlDark;
            this.splitContainerR.Location = new System.Drawing.Point(500, 35);
            this.splitContainerR.Name = "splitContainerR";
            this.splitContainerR.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerR.Panel1
            // 
            this.splitContainerR.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainerR.Panel1.Controls.Add(this.outLabel1);
            this.splitContainerR.Panel1.Controls.Add(this.tabCtrl1);
            this.splitContainerR.Panel1.Padding = new System.Windows.Forms.Padding(0, 1, 0, 3);
            this.splitContainerR.Panel1MinSize = 40;
            // 
            // splitContainerR.Panel2
            // 
            this.splitContainerR.Panel2.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainerR.Panel2.Controls.Add(this.outLabel2);
            this.splitContainerR.Panel2.Controls.Add(this.tabCtrl2);
            this.splitContainerR.Panel2.Padding = new System.Windows.Forms.Padding(0, 3, 0, 1);
            this.splitContainerR.Panel2MinSize = 40;
            this.splitContainerR.Size = new System.Drawing.Size(680, 500);
            this.splitContainerR.SplitterDistance = 250;
            this.splitContainerR.SplitterIncrement = 10;
            this.splitContainerR.SplitterWidth = 2;
            this.splitContainerR.TabIndex = 7;
            this.splitContainerR.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.onSplitterMoved);
            // 
            // outLabel1
            // 
            this.outLabel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.outLabel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.outLabel1.Location = new System.Drawing.Point(0, 1);
            this.outLabel1.Name = "outLabel1";
            this.outLabel1.Size = new System.Drawing.Size(680, 246);
            this.outLabel1.TabIndex = 8;
            this.outLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.outLabel1.Visible = false;
            // 
            // outLabel2
            // 
            this.outLabel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.outLabel2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.outLabel2.Location = new System.Drawing.Point(0, 3);
            this.outLabel2.Name = "outLabel2";
            this.outLabel2.Size = new System.Drawing.Size(680, 244);
            this.outLabel2.TabIndex = 9;
            this.outLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.outLabel2.Visible = false;
            // 
            // ConfigView
            // 
            this.Controls.Add(this.splitContainerR);
            this.Controls.Add(this.itemPanel);
            this.Controls.Add(this.legacyIcon0);
            this.Controls.Add(this.legacyIcon1);
            this.Controls.Add(this.outputBtn1);
            this.Controls.Add(this.outputBtn0);
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.cmdPanel);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.Location = new System.Drawing.Point(2, 25);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "ConfigView";
            this.Size = new System.Drawing.Size(1180, 535);
            this.tabCtrl1.ResumeLayout(false);
            this.cmdPanel.ResumeLayout(false);
            this.itemPanel.ResumeLayout(false);
            this.itemPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.tabCtrl2.ResumeLayout(false);
            this.splitContainerR.Panel1.ResumeLayout(false);
            this.splitContainerR.Panel2.ResumeLayout(false);
            this.splitContainerR.ResumeLayout(false);
            this.ClientSizeChanged += new System.EventHandler(this.onClientSizeChanged);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Both panels are recomputed on every move, because the splitter shifts both of them.
        /// </summary>
        private void onSplitterMoved(object sender, SplitterEventArgs e)
        {
            ControlPos lo = getLoCtrl();
            ControlPos hi = getHiCtrl();
            m_wires.SetEndPoints(hi, lo, false);
        }

        private void onClientSizeChanged(object sender, EventArgs e)
        {
            ControlPos lo = getLoCtrl();
            ControlPos hi = getHiCtrl();
            m_wires.SetEndPoints(hi, lo, false);
        }

        /// <summary>
        /// On explicit disposal the component container is released first; the finally block makes
        /// sure base disposal still runs if that throws. The finalizer path only calls the base
        /// class.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }
            base.Dispose(false);
        }
    }
}
