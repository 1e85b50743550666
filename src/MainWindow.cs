using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace UCIIP
{
    /// <summary>
    /// The main window: the menus (CMenu), a status strip with a progress bar, and the content
    /// panel that shows one view at a time, the start screen first.
    /// </summary>
    public partial class MainWindow : Form
    {
        private MenuStrip menuStrip;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel statusLabel;
        private ToolStripProgressBar progressBar;
        private Panel content;
        private HelpProvider helpProvider;

        private CResource m_res;
        private CMenu m_menu;
        private CTabBackground m_background;
        private CTabBackground.Data m_bgData;
        private CTabDevConfig m_cfg;
        private CDevice m_dev;
        private Action<bool> m_view;
        private TOPIC m_topic = TOPIC.table_of_content;

        public MainWindow()
        {
            m_res = new CResource();
            InitializeComponent();
            Text = m_res.Get(CResource.STRING.PROGRAM_NAME);
            if (m_res.Icon != null)
                Icon = m_res.Icon;
            AppSettings settings = AppSettings.Default;
            StartPosition = settings.StartPosition;
            ClientSize = settings.ClientSize;
            WindowState = settings.WindowState;

            m_menu = new CMenu(m_res, menuStrip);
            m_menu.TaskItemClicked += onTaskItemClicked;
            m_menu.SetupItemClicked += onSetupItemClicked;
            m_menu.DebugItemClicked += onDebugItemClicked;
            m_menu.ViewItemClicked += onViewItemClicked;
            m_menu.HelpItemClicked += onHelpItemClicked;

            m_bgData = new CTabBackground.Data();
            m_bgData.panel = new Panel { Dock = DockStyle.Fill };
            m_bgData.picture = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom, Image = m_res.Get(CResource.IMAGE.START) };
            m_bgData.panel.Controls.Add(m_bgData.picture);
            content.Controls.Add(m_bgData.panel);
            m_background = new CTabBackground(m_bgData);
            m_background.LoadFile += LoadFile;

            var cfgData = new CTabDevConfig.Data();
            cfgData.ref_tp = refTpData();
            cfgData.help_topic = onHelpTopic;
            m_cfg = new CTabDevConfig(m_res, cfgData);
            m_cfg.Controls.Add(cfgData.ref_tp.panel);
            m_cfg.Visible = false;
            content.Controls.Add(m_cfg);
            m_cfg.LoadFile += LoadFile;
            m_cfg.ConfigChange += dev => RefreshDevice();
            m_cfg.GroupChange += onGroupChange;

            m_menu.onProgrammerDetection(false);
            m_cfg.onProgrammerDetection(false);
            Show(visible => m_bgData.panel.Visible = visible, TOPIC.table_of_content);
        }

        private void InitializeComponent()
        {
            menuStrip = new MenuStrip();
            statusStrip = new StatusStrip();
            statusLabel = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
            progressBar = new ToolStripProgressBar { Visible = false };
            content = new Panel { Dock = DockStyle.Fill };
            helpProvider = new HelpProvider { HelpNamespace = "help.chm" };
            statusStrip.Items.AddRange(new ToolStripItem[] { statusLabel, progressBar });
            Controls.Add(content);
            Controls.Add(statusStrip);
            Controls.Add(menuStrip);
            MainMenuStrip = menuStrip;
        }

        /// <summary>Shows a view in place of the current one, with its help topic.</summary>
        private void Show(Action<bool> view, TOPIC topic)
        {
            if (m_view != null && m_view != view)
                m_view(false);
            m_view = view;
            view(true);
            onHelpTopic(topic);
        }

        private void onHelpTopic(TOPIC topic)
        {
            m_topic = topic;
            helpProvider.SetHelpKeyword(this, topic + ".htm");
            helpProvider.SetHelpNavigator(this, HelpNavigator.Topic);
        }

        /// <summary>Makes d the device being edited and shows its configuration.</summary>
        public void SetDevice(CDevice d)
        {
            m_dev = d;
            d.checkConfig(null);
            m_menu.onDeviceChanged(d);
            m_cfg.onDeviceChanged(d);
            Show(m_cfg.onTabVisibleChanged, TOPIC.config_edition);
            Text = m_res.Get(CResource.STRING.PROGRAM_NAME) + " - " + d;
        }

        /// <summary>Shows the device's configuration again after a change of its setup.</summary>
        private void RefreshDevice()
        {
            m_dev.checkConfig(null);
            m_menu.onDeviceChanged(m_dev);
            m_cfg.setConfig(m_dev);
        }

        /// <summary>Opens a configuration file (.txt, .bin, .dsq) in the configuration view.</summary>
        public void LoadFile(string filename)
        {
            CVersion.Probe probe = CVersion.Instance().load(filename);
            if (probe != null && probe.Devices != null && probe.Devices.Length == 1)
                SetDevice(probe.Devices[0]);
            else
                Module1.yk("Unsupported file: " + filename);
        }

        private void onGroupChange(int mask, bool alignment)
        {
            using (var dialog = new Output(m_res, alignment ? m_dev.Channel.Align : m_dev.CurrentChannelConfig, mask))
                dialog.ShowDialog(this);
            RefreshDevice();
        }

        private void onTaskItemClicked(CMenu.TASK task)
        {
            switch (task)
            {
                case CMenu.TASK.CREATE:
                    onHelpTopic(TOPIC.device_selection);
                    using (var dialog = new DeviceSelection(CVersion.Instance().Devices))
                    {
                        if (dialog.ShowDialog(this) == DialogResult.OK && dialog.Selected != null)
                        {
                            CVersion.Instance().setDefault(dialog.Selected);
                            SetDevice(dialog.Selected);
                        }
                    }
                    break;
                case CMenu.TASK.EDIT_FILE:
                    string name = new CFileDialog().open("Open configuration", "Configuration (*.dsq;*.bin;*.txt)|*.dsq;*.bin;*.txt");
                    if (name != null)
                        LoadFile(name);
                    break;
            }
        }

        private void onSetupItemClicked(CMenu.SETUP setup)
        {
            CDevice dev = m_dev;
            if (dev == null)
                return;
            switch (setup)
            {
                case CMenu.SETUP.UNICABLE: dev.setOutput(CDevChannel.MODE.DYNAMIC, CDevConfig.OUTPUT.INDEPENDENT_ALL); break;
                case CMenu.SETUP.UNICABLE_INDEPENDENT: dev.setOutput(CDevChannel.MODE.DYNAMIC, CDevConfig.OUTPUT.INDEPENDENT); break;
                case CMenu.SETUP.UNICABLE_SHARED: dev.setOutput(CDevChannel.MODE.DYNAMIC, CDevConfig.OUTPUT.SHARED); break;
                case CMenu.SETUP.STATIC: dev.setOutput(CDevChannel.MODE.FIXED, CDevConfig.OUTPUT.INDEPENDENT_ALL); break;
                case CMenu.SETUP.STATIC_INDEPENDENT: dev.setOutput(CDevChannel.MODE.FIXED, CDevConfig.OUTPUT.INDEPENDENT); break;
                case CMenu.SETUP.STATIC_SHARED: dev.setOutput(CDevChannel.MODE.FIXED, CDevConfig.OUTPUT.SHARED); break;
                case CMenu.SETUP.UNICABLE_LEGACY:
                case CMenu.SETUP.STATIC_LEGACY:
                    dev.setOutput(setup == CMenu.SETUP.UNICABLE_LEGACY ? CDevChannel.MODE.DYNAMIC : CDevChannel.MODE.FIXED, CDevConfig.OUTPUT.INDEPENDENT);
                    dev.Config.Legacy = true;
                    break;
                case CMenu.SETUP.QUATTRO:
                    // The quattro item is raised on every click, also to open its sub-menu.
                    if (!dev.Config.isQuattro())
                        dev.setInput(CDevConfig.INPUT.QUATTRO_ABCD);
                    break;
                case CMenu.SETUP.QUATTRO_ABCD: dev.setInput(CDevConfig.INPUT.QUATTRO_ABCD); break;
                case CMenu.SETUP.QUATTRO_A: dev.setInput(CDevConfig.INPUT.QUATTRO_A); break;
                case CMenu.SETUP.QUATTRO_B: dev.setInput(CDevConfig.INPUT.QUATTRO_B); break;
                case CMenu.SETUP.QUATTRO_C: dev.setInput(CDevConfig.INPUT.QUATTRO_C); break;
                case CMenu.SETUP.QUATTRO_D: dev.setInput(CDevConfig.INPUT.QUATTRO_D); break;
                case CMenu.SETUP.WIDEBAND: dev.setInput(dev.Type == CDevice.TYPE.SWITCH ? CDevConfig.INPUT.WIDEBAND_ABCD : CDevConfig.INPUT.WIDEBAND_AB); break;
                case CMenu.SETUP.WIDEBAND_ABCD: dev.setInput(CDevConfig.INPUT.WIDEBAND_ABCD); break;
                case CMenu.SETUP.WIDEBAND_AB: dev.setInput(CDevConfig.INPUT.WIDEBAND_AB); break;
                case CMenu.SETUP.WIDEBAND_CD: dev.setInput(CDevConfig.INPUT.WIDEBAND_CD); break;
                case CMenu.SETUP.WIDEBAND_A: dev.setInput(CDevConfig.INPUT.WIDEBAND_A); break;
                case CMenu.SETUP.WIDEBAND_B: dev.setInput(CDevConfig.INPUT.WIDEBAND_B); break;
                case CMenu.SETUP.WIDEBAND_C: dev.setInput(CDevConfig.INPUT.WIDEBAND_C); break;
                case CMenu.SETUP.WIDEBAND_D: dev.setInput(CDevConfig.INPUT.WIDEBAND_D); break;
                case CMenu.SETUP.LOF:
                    LOFConfig lof = dev.LOFConfiguration;
                    using (var dialog = new PropertyDialog("Local oscillator frequencies", lof))
                        if (dialog.ShowDialog(this) == DialogResult.OK)
                            dev.LOFConfiguration = lof;
                    break;
                case CMenu.SETUP.INPUT_PORTS_MAP:
                    InputConfig ports = dev.getInputConfig();
                    using (var dialog = new PropertyDialog("Input ports assignment", ports))
                        if (dialog.ShowDialog(this) == DialogResult.OK)
                            dev.setInputConfig(ports);
                    break;
                case CMenu.SETUP.LEGACY: dev.setLegacy(); break;
                case CMenu.SETUP.REMAP: dev.setRemap(); break;
                case CMenu.SETUP.DLNB: dev.setDlnb(); break;
                case CMenu.SETUP.GAIN:
                    using (var dialog = new Agc(dev))
                        dialog.ShowDialog(this);
                    break;
            }
            RefreshDevice();
        }

        private void onDebugItemClicked(CMenu.DEBUG debug)
        {
            switch (debug)
            {
                case CMenu.DEBUG.SCRIPT_SUMMARY:
                    // The configuration being edited, as the DiSEqC script that writes it.
                    if (m_dev == null)
                        break;
                    CFileDialog.File file = new CFileDialog().save("Generate script", new[] { CFileDialog.EXT.DSQ });
                    CRequest script = file != null ? m_dev.ToDsq(null) : null;
                    if (script != null)
                        using (var writer = new StreamWriter(file.name))
                            for (CFilter f = script.Filter; f != null; f = f.Next)
                                writer.WriteLine(f.SendBuffer);
                    break;
                case CMenu.DEBUG.UPDATE_FOLDER:
                    string folder = new CFileDialog().save("Folder with the configuration .txt files");
                    if (folder != null)
                        CVersion.Instance().generatUpdate(folder);
                    break;
            }
        }

        private void onViewItemClicked(CMenu.VIEW view)
        {
            if (view == CMenu.VIEW.ADVANCED_MODE && m_dev != null)
                m_cfg.setConfig(m_dev);
        }

        private void onHelpItemClicked(CMenu.HELP help)
        {
            if (help == CMenu.HELP.ABOUT)
            {
                uint dll;
                using (var driver = new CMicroChip())
                    dll = driver.version();
                using (var about = new About(m_res, dll, 0))
                    about.ShowDialog(this);
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            AppSettings settings = AppSettings.Default;
            if (WindowState == FormWindowState.Normal)
                settings.ClientSize = ClientSize;
            settings.WindowState = WindowState == FormWindowState.Minimized ? FormWindowState.Normal : WindowState;
            settings.Save();
            base.OnFormClosing(e);
        }
    }
}
