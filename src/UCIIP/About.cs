/*
 * Dialog showing the application, dll and programmer firmware versions, the executable's last
 * write time, a manufacturer link and, for supported firmware, the bundled firmware version. The
 * outcome is reported through DialogResult: Constructor sets Cancel, and only the update button
 * sets OK before closing, so a caller can test for OK to decide whether to start an update.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;

namespace UCIIP
{
    public class About : Form
    {
        private PictureBox pictureBox1;
        private Label label1;
        private Label fwLabel;
        private LinkLabel linkLabel1;
        private Label appVersion;
        private Label buildDate;
        private Button updateFwBtn;
        private Label availableFwLabel;
        private System.ComponentModel.Container components;

        /// <summary>
        /// A dll or firmware value of 0 means unknown and is shown as "?". If layout or Constructor
        /// throws, the finally block disposes the half-built form before the exception propagates.
        /// </summary>
        public About(CResource resource, uint dll, ushort firmware)
        {
            bool fInitializeSuccessful = false;

            try
            {
                InitializeComponent();
                Constructor(resource, dll, firmware);
                fInitializeSuccessful = true;
            }
            finally
            {
                if (fInitializeSuccessful == false)
                {
                    base.Dispose(true);
                }
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool fDisposing)
        {
            // Without fDisposing only the base class runs; otherwise Destructor and the component
            // container are cleaned up first, and base.Dispose still runs if they throw.
            if (!fDisposing)
            {
                base.Dispose(fDisposing);
                return;
            }
            try
            {
                Destructor();
                var tempVar = this.components;
                if (tempVar != null)
                {
                    ((IDisposable)tempVar).Dispose();
                }
            }
            finally
            {
                base.Dispose(true);
            }
        }
        private void InitializeComponent()
        {
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.fwLabel = new System.Windows.Forms.Label();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.appVersion = new System.Windows.Forms.Label();
            this.buildDate = new System.Windows.Forms.Label();
            this.updateFwBtn = new System.Windows.Forms.Button();
            this.availableFwLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(22, 40);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(71, 68);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(128, 65);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "label1";
            // 
            // fwLabel
            // 
            this.fwLabel.AutoSize = true;
            this.fwLabel.Location = new System.Drawing.Point(128, 84);
            this.fwLabel.Name = "fwLabel";
            this.fwLabel.Size = new System.Drawing.Size(145, 13);
            this.fwLabel.TabIndex = 2;
            this.fwLabel.Text = "Programmer firmware version:";
            // 
            // linkLabel1
            // 
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Location = new System.Drawing.Point(19, 130);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(55, 13);
            this.linkLabel1.TabIndex = 3;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "linkLabel1";
            // 
            // appVersion
            // 
            this.appVersion.AutoSize = true;
            this.appVersion.Location = new System.Drawing.Point(128, 25);
            this.appVersion.Name = "appVersion";
            this.appVersion.Size = new System.Drawing.Size(61, 13);
            this.appVersion.TabIndex = 4;
            this.appVersion.Text = "AppVersion";
            // 
            // buildDate
            // 
            this.buildDate.AutoSize = true;
            this.buildDate.Location = new System.Drawing.Point(128, 43);
            this.buildDate.Name = "buildDate";
            this.buildDate.Size = new System.Drawing.Size(29, 13);
            this.buildDate.TabIndex = 5;
            this.buildDate.Text = "build";
            this.buildDate.Click += new System.EventHandler(this.label3_Click);
            // 
            // updateFwBtn
            // 
            // Off until Constructor finds a bundled firmware newer than the programmer's.
            this.updateFwBtn.Enabled = false;
            this.updateFwBtn.Location = new System.Drawing.Point(322, 84);
            this.updateFwBtn.Name = "updateFwBtn";
            this.updateFwBtn.Size = new System.Drawing.Size(103, 34);
            this.updateFwBtn.TabIndex = 6;
            this.updateFwBtn.Text = "Update firmware";
            this.updateFwBtn.UseVisualStyleBackColor = true;
            this.updateFwBtn.Click += new System.EventHandler(this.updateFwBtn_Click);
            // 
            // availableFwLabel
            // 
            this.availableFwLabel.AutoSize = true;
            this.availableFwLabel.Location = new System.Drawing.Point(128, 103);
            this.availableFwLabel.Name = "availableFwLabel";
            this.availableFwLabel.Size = new System.Drawing.Size(132, 13);
            this.availableFwLabel.TabIndex = 7;
            this.availableFwLabel.Text = "Available firmware version:";
            this.availableFwLabel.Visible = false;
            // 
            // About
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(442, 182);
            this.Controls.Add(this.availableFwLabel);
            this.Controls.Add(this.updateFwBtn);
            this.Controls.Add(this.buildDate);
            this.Controls.Add(this.appVersion);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.fwLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureBox1);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(500, 300);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(332, 200);
            this.Name = "About";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About USB-DiSEqC Tool";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Fills the controls created by InitializeComponent, so it must run after it.
        /// </summary>
        private void Constructor(CResource resource, uint dll, ushort firmware)
        {
            pictureBox1.Image = resource.Get(CResource.IMAGE.LOGO);

            // Update title. Update information.
            if (pictureBox1.Image == null)
            {
                // No logo. Fixup label position.
                label1.Location     = new Point(pictureBox1.Location.X, label1.Location.Y);
                fwLabel.Location    = new Point(pictureBox1.Location.X, fwLabel.Location.Y);
                linkLabel1.Location = new Point(pictureBox1.Location.X, linkLabel1.Location.Y);
            }

            Text = resource.Get(CResource.STRING.ABOUT);

            string appVersionString = Application.ProductVersion;
            appVersion.Text = "Application version: " + appVersionString;

            // The build date shown is the executable file's last write time, so copying or
            // touching the file changes it.
            DateTime dateTime = File.GetLastWriteTime(Application.ExecutablePath);
            buildDate.Text = "Build date: " + dateTime.ToString();

            string dllVersionString;
            if (dll != 0)
            {
                // For example, dll 0x01020304 is shown as 1.2.3.4.
                dllVersionString = CStringConverter.firmware(dll, '.');
            }
            else
            {
                dllVersionString = "?";
            }
            label1.Text = "USB dll version: " + dllVersionString;

            string fwVersionString;
            if (firmware != 0)
            {
                fwVersionString = CStringConverter.firmware(firmware, '.');
            }
            else
            {
                fwVersionString = "?";
            }
            fwLabel.Text = "Programmer firmware version: " + fwVersionString;

            // Setup links.
            linkLabel1.Text = "";
            String desc = resource.Get(CResource.STRING.MANUFACTURER);
            if (desc != null)
            {
                linkLabel1.Text = desc;
                String url = resource.Get(CResource.STRING.URL);
                // The label is clickable only when both manufacturer and URL strings exist; the
                // URL is kept as LinkData for onLinkClicked.
                if (url != null)
                {
                    linkLabel1.Links.Add(0, desc.Length, url);
                    linkLabel1.LinkClicked += new LinkLabelLinkClickedEventHandler(onLinkClicked);
                }
            }

            // Setup Update FW option if supported; enable it if the available version is newer than
            // the firmware at the device
            if (firmware > 0x201
                || (firmware >= 18 && firmware <= 255))
            {
                // A missing or too small bundled blob gives 0, never greater than a ushort, so the
                // button stays disabled. Outside the two firmware ranges above, including unknown
                // 0, the label stays hidden and the button disabled.
                bool fwUpdateEnabled = (resource.getAvailableFwVersion() > firmware);
                updateFwBtn.Enabled = fwUpdateEnabled;
                availableFwLabel.Text = availableFwLabel.Text
                    + CStringConverter.firmware(resource.getAvailableFwVersion(), '.');
                availableFwLabel.Visible = true;
            }

            // Cancel is the result kept whenever the dialog closes other than through the update
            // button.
            DialogResult = DialogResult.Cancel;
        }

        private void Destructor() { }

        // Handle the link click.
        private void onLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Open link in web-browser.
            try { Process.Start(e.Link.LinkData.ToString()); }
            catch (System.ComponentModel.Win32Exception win32Ex)
            {
                // A failure to open the link is only written to the console; other exception types
                // are not caught here.
                Console.WriteLine(win32Ex.ToString());
            }
        }

        private void label3_Click(object sender, EventArgs e)
        {

        }

        private void updateFwBtn_Click(object sender, EventArgs e)
        {
            // OK tells the caller a firmware update was requested; Close then ends the dialog.
            DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
