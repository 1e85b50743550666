using System;
using System.Drawing;
using System.Windows.Forms;

namespace UCIIP
{
    /// <summary>
    /// The main window: the menus (CMenu), a status strip with a progress bar, and the content
    /// panel that shows one view at a time, the start screen first.
    /// </summary>
    public class MainWindow : Form
    {
        private MenuStrip menuStrip;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel statusLabel;
        private ToolStripProgressBar progressBar;
        private Panel content;

        private CResource m_res;
        private CMenu m_menu;
        private CTabBackground m_background;
        private CTabBackground.Data m_bgData;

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
            m_menu.HelpItemClicked += onHelpItemClicked;

            m_bgData = new CTabBackground.Data();
            m_bgData.panel = new Panel { Dock = DockStyle.Fill };
            m_bgData.picture = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom, Image = m_res.Get(CResource.IMAGE.START) };
            m_bgData.panel.Controls.Add(m_bgData.picture);
            content.Controls.Add(m_bgData.panel);
            m_background = new CTabBackground(m_bgData);
        }

        private void InitializeComponent()
        {
            menuStrip = new MenuStrip();
            statusStrip = new StatusStrip();
            statusLabel = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
            progressBar = new ToolStripProgressBar { Visible = false };
            content = new Panel { Dock = DockStyle.Fill };
            statusStrip.Items.AddRange(new ToolStripItem[] { statusLabel, progressBar });
            Controls.Add(content);
            Controls.Add(statusStrip);
            Controls.Add(menuStrip);
            MainMenuStrip = menuStrip;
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
