/*
 * Hosts every view of the program in one content panel and switches among them from the menus,
 * while a worker carries out requests on the connected device and reports progress, detection and
 * exit. Views and menu actions hand requests to Post, which gives them to the worker through the
 * IPC object or queues them until the worker signals the end of a chain with a null progress.
 * Worker events are turned into work on the window's thread through ui, and progress updates are
 * merged so that only one waits there at a time. The device being edited is held in m_dev; setting
 * it or changing its setup refreshes the menus and the configuration view. Closing waits until the
 * worker has stopped.
 */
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

        private CIPC m_ipc;
        private CWorker m_worker;
        /// <summary>
        /// Requests waiting for the worker, in posting order; it is locked both by Post and by
        /// onProgress, which may run on different threads.
        /// </summary>
        private readonly System.Collections.Generic.Queue<CRequest> m_queue = new System.Collections.Generic.Queue<CRequest>();
        private CProgress m_progress;
        /// <summary>
        /// True when no progress update waits on the window's thread; it starts true so that the
        /// first progress schedules one.
        /// </summary>
        private bool m_progressShown = true;
        /// <summary>
        /// Status text shown whenever no progress is running; detection replaces it and the next
        /// progress puts "Ready" back.
        /// </summary>
        private string m_ready = "Ready";
        private CResource m_res;
        private CMenu m_menu;
        private PRIRIRO.CTabProgrammer m_prog;
        private CTabDevStatus m_status;
        private CTabUbCmd m_ubcmd;
        private CTabDevSelftest m_selftest;
        private tab_update m_update;
        private FrameGenPanel m_frames;
        private Log m_log;
        private CRequest m_sniffer;
        private CTabBackground m_background;
        private CTabBackground.Data m_bgData;
        private CTabDevConfig m_cfg;
        private CDevice m_dev;
        /// <summary>
        /// Show/hide action of the view currently shown, called with false when another view
        /// replaces it.
        /// </summary>
        private Action<bool> m_view;
        /// <summary>
        /// Kept so that Help &gt; F1 opens the topic of the view shown.
        /// </summary>
        private TOPIC m_topic = TOPIC.table_of_content;

        public MainWindow()
        {
            // The worker, and the resources taken from it, must exist before InitializeComponent
            // and the title, which read m_res.
            m_ipc = new CIPC();
            m_worker = new CWorker(m_ipc);
            m_res = m_worker.Resource;
            InitializeComponent();
            Text = m_res.Get(CResource.STRING.PROGRAM_NAME);
            if (m_res.Icon != null)
                Icon = m_res.Icon;
            AppSettings settings = AppSettings.Default;
            StartPosition = settings.StartPosition;
            ClientSize = settings.ClientSize;
            WindowState = settings.WindowState;

            // The menu raises one event per menu group; each is handled by one switch below.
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
            // The start screen is the first view; it lives on its own panel whose visibility the
            // lambda passed to Show toggles.
            content.Controls.Add(m_bgData.panel);
            m_background = new CTabBackground(m_bgData);
            m_background.LoadFile += LoadFile;

            var cfgData = new CTabDevConfig.Data();
            cfgData.ref_tp = refTpData();
            cfgData.help_topic = onHelpTopic;
            m_cfg = new CTabDevConfig(m_res, cfgData);
            // The static editor's panel is placed inside the configuration view rather than in the
            // content panel.
            m_cfg.Controls.Add(cfgData.ref_tp.panel);
            m_cfg.Visible = false;
            content.Controls.Add(m_cfg);
            m_cfg.LoadFile += LoadFile;
            // Any change made in the configuration view re-checks m_dev and refreshes menus and
            // view through RefreshDevice.
            m_cfg.ConfigChange += dev => RefreshDevice();
            m_cfg.GroupChange += onGroupChange;
            m_cfg.Request += Post;

            m_prog = new PRIRIRO.CTabProgrammer { Visible = false };
            content.Controls.Add(m_prog);
            m_prog.Request += Post;

            CTabDevStatus.Data status = statusData();
            content.Controls.Add(status.panel);
            m_status = new CTabDevStatus(m_res, status);
            m_status.Request += Post;
            CTabUbCmd.Data ubcmd = ubCmdData();
            content.Controls.Add(ubcmd.panel);
            m_ubcmd = new CTabUbCmd(m_res, ubcmd);
            m_ubcmd.Request += Post;
            CTabDevSelftest.Data selftest = selftestData();
            content.Controls.Add(selftest.panel);
            m_selftest = new CTabDevSelftest(m_res, selftest);
            m_selftest.Request += Post;
            m_update = new tab_update { Visible = false };
            content.Controls.Add(m_update);
            m_update.onRequest += Post;
            m_frames = new FrameGenPanel { Visible = false };
            content.Controls.Add(m_frames);
            m_frames.Request += Post;

            // Menus and views start as if no programmer were present, until the detection posted
            // on Load answers.
            onProgrammerDetection(false);
            Show(visible => m_bgData.panel.Visible = visible, TOPIC.table_of_content);

            // Handlers are attached only after every view exists and before the worker starts, so
            // no event arrives before its handler.
            m_worker.Detection += onDetection;
            m_worker.Progress += onProgress;
            // The worker's exit closes the window; by then Stopped is true, so OnFormClosing lets
            // the close through.
            m_worker.Exit += () => ui(Close);
            m_worker.Start();
            // Detected once the window has its handle, so that the result can be shown.
            Load += (sender, e) => Post(this, new CRequest(CRequest.TYPE.PROGRAMMER_DETECTION));
        }

        /// <summary>
        /// Hands a request to the worker. The worker holds one pending request; the others wait
        /// here, in order, until the worker finishes a chain. Any thread may post.
        /// </summary>
        public void Post(object sender, CRequest req)
        {
            // A device load that came without its own completion handler opens its result in the
            // configuration view.
            if (req.Type == CRequest.TYPE.DEVICE_LOAD && req.Done == null)
                req.Done = onDeviceLoaded;
            lock (m_queue)
            {
                // A request goes behind the waiting ones even when the worker is free, so order is
                // kept; it is queued also when post returns nonzero.
                if (m_queue.Count > 0 || m_ipc.post(req) != 0)
                    m_queue.Enqueue(req);
            }
        }

        /// <summary>Runs an action on the window's thread without waiting for it.</summary>
        private void ui(Action action)
        {
            // Calls made before the handle exists or after disposal are dropped, not queued, so
            // events from that time are lost.
            if (IsHandleCreated && !IsDisposed)
                BeginInvoke(action);
        }

        protected override void Dispose(bool disposing)
        {
            // Stops a worker still running when the window is disposed without passing through
            // OnFormClosing's wait.
            if (disposing && m_worker != null && !m_worker.Stopped())
                m_worker.Stop();
            base.Dispose(disposing);
        }

        private void onProgress(CProgress progress)
        {
            // A null progress marks the end of a chain: the oldest waiting request is offered to
            // the worker and leaves the queue only once post accepts it, so a refused one stays
            // first.
            if (progress == null)
            {
                lock (m_queue)
                    if (m_queue.Count > 0 && m_ipc.post(m_queue.Peek()) == 0)
                        m_queue.Dequeue();
            }
            // One update waits on the window's thread at a time, with the newest progress.
            m_progress = progress;
            // If an update already waits, this progress just replaces m_progress, e.g. updates at
            // 10, 20 and 30 percent arriving before the window's thread runs leave one update,
            // which shows 30.
            if (m_progressShown && IsHandleCreated)
            {
                m_progressShown = false;
                ui(showProgress);
            }
        }

        private void showProgress()
        {
            m_progressShown = true;
            CProgress progress = m_progress;
            // The bar shows only while a chain runs; at its end the label returns to m_ready.
            progressBar.Visible = progress != null;
            if (progress == null)
                statusLabel.Text = m_ready;
            else
            {
                // The detection's text stays until the next progress.
                m_ready = "Ready";
                // The percent is clamped to the bar's range, e.g. 130 shows as 100 and -5 as 0.
                progressBar.Value = Math.Max(0, Math.Min(100, progress.Percent));
                statusLabel.Text = progress.Text;
            }
        }

        private void onDetection(ProgrammerInfo info)
        {
            // A null info counts as not detected, and the lambda reads info.firmware only when
            // detected is true.
            bool detected = info != null && info.detected;
            ui(() =>
            {
                onProgrammerDetection(detected);
                // m_ready keeps this text so that it stays after the current chain ends, until the
                // next progress.
                statusLabel.Text = m_ready = detected ? "Programmer detected, firmware " + CStringConverter.firmware(info.firmware, '.') : "No programmer detected";
            });
        }

        private void onProgrammerDetection(bool detected)
        {
            m_menu.onProgrammerDetection(detected);
            m_cfg.onProgrammerDetection(detected);
            m_prog.onProgrammerDetection(detected);
        }

        /// <summary>Device or programmer configuration read: it opens in the configuration view.</summary>
        private void onDeviceLoaded(CRequest req)
        {
            ui(() =>
            {
                CVersion.Probe probe = req.Probe;
                // Exactly one recognised device is needed; none or several gives the error.
                if (probe != null && probe.Devices != null && probe.Devices.Length == 1)
                    SetDevice(probe.Devices[0]);
                else
                    Module1.showError("The connected device was not properly recognized");
            });
        }

        /// <summary>Opens the console, which then shows what the programmer logs.</summary>
        private void showConsole()
        {
            // One console at a time: a second call only brings the open one to the front.
            if (m_log == null)
            {
                m_log = new Log();
                m_log.LogConsoleClosed += onConsoleClosed;
                m_worker.console_add(m_log);
                m_log.Show(this);
            }
            m_log.Activate();
        }

        private void onConsoleClosed(CConsole console)
        {
            m_worker.console_del(console);
            m_log = null;
            // Closing the console also stops a running sniffer, and the menu's next sniffer click
            // then starts a new one.
            if (m_sniffer != null)
            {
                m_sniffer.Break();
                m_sniffer = null;
            }
        }

        protected override void WndProc(ref Message m)
        {
            // A USB device came or went: look for the programmer again.
            if (m.Msg == 0x219 && m_ipc != null)
                Post(this, new CRequest(CRequest.TYPE.PROGRAMMER_DETECTION));
            // Every message, the device one included, still goes to the base handler.
            base.WndProc(ref m);
        }

        /// <summary>
        /// Docking follows the reverse of adding, so the menu takes the top edge, the status strip
        /// the bottom and the content panel fills the rest; the help file path is relative.
        /// </summary>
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
            // Delegates wrapping the same method on the same object compare equal, so choosing the
            // view already shown does not hide it first; it only gets view(true) again.
            if (m_view != null && m_view != view)
                m_view(false);
            m_view = view;
            view(true);
            onHelpTopic(topic);
        }

        private void onHelpTopic(TOPIC topic)
        {
            m_topic = topic;
            // The topic's enum name becomes the page, e.g. TOPIC.ub_testing gives
            // "ub_testing.htm".
            helpProvider.SetHelpKeyword(this, topic + ".htm");
            helpProvider.SetHelpNavigator(this, HelpNavigator.Topic);
        }

        /// <summary>Makes d the device being edited and shows its configuration.</summary>
        public void SetDevice(CDevice d)
        {
            // m_dev is set first since the menu and setup handlers read it; checkConfig runs
            // before menus and views see the device.
            m_dev = d;
            d.checkConfig(null);
            m_menu.onDeviceChanged(d);
            m_cfg.onDeviceChanged(d);
            Show(m_cfg.onTabVisibleChanged, TOPIC.config_edition);
            // The title names the device through its ToString.
            Text = m_res.Get(CResource.STRING.PROGRAM_NAME) + " - " + d;
        }

        /// <summary>Shows the device's configuration again after a change of its setup.</summary>
        private void RefreshDevice()
        {
            // Needs m_dev to be set; unlike SetDevice it keeps the current view and only reloads
            // the configuration into it.
            m_dev.checkConfig(null);
            m_menu.onDeviceChanged(m_dev);
            m_cfg.setConfig(m_dev);
        }

        /// <summary>Opens a configuration file (.txt, .bin, .dsq) in the configuration view.</summary>
        public void LoadFile(string filename)
        {
            // Runs on the caller's thread, not through the worker; the file must give exactly one
            // device.
            CVersion.Probe probe = CVersion.Instance().load(filename);
            if (probe != null && probe.Devices != null && probe.Devices.Length == 1)
                SetDevice(probe.Devices[0]);
            else
                Module1.showError("Unsupported file: " + filename);
        }

        private void onGroupChange(int mask, bool alignment)
        {
            // alignment chooses which channel setting the dialog edits, mask selects the group;
            // RefreshDevice runs whether the dialog was accepted or not.
            using (var dialog = new Output(m_res, alignment ? m_dev.Channel.Align : m_dev.CurrentChannelConfig, mask))
                dialog.ShowDialog(this);
            RefreshDevice();
        }

        private void onTaskItemClicked(CMenu.TASK task)
        {
            switch (task)
            {
                case CMenu.TASK.CREATE:
                    // The help topic changes before the dialog opens and stays on device selection
                    // if the dialog is cancelled.
                    onHelpTopic(TOPIC.device_selection);
                    using (var dialog = new DeviceSelection(CVersion.Instance().Devices))
                    {
                        // A device is taken only on OK with one selected, and it becomes the
                        // catalogue's default before it is edited.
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
                case CMenu.TASK.EDIT_DEVICE:
                    // Post gives this request onDeviceLoaded as its completion handler.
                    Post(this, new CRequest(CRequest.TYPE.DEVICE_LOAD));
                    break;
                case CMenu.TASK.EDIT_PROGRAMMER:
                    // Post fills in Done only for device loads, so the programmer load sets it
                    // here.
                    Post(this, new CRequest(CRequest.TYPE.PROGRAMMER_LOAD) { Done = onDeviceLoaded });
                    break;
                case CMenu.TASK.TEST_COMMUNICATION:
                    Post(this, new CRequest(CRequest.TYPE.DEVICE_PROBE) { Done = onCommunication });
                    break;
                case CMenu.TASK.TEST_USERBAND:
                    Show(m_ubcmd.onTabVisibleChanged, TOPIC.ub_testing);
                    break;
                case CMenu.TASK.DEVICE_STATUS:
                    Show(m_status.onTabVisibleChanged, TOPIC.device_status);
                    break;
                case CMenu.TASK.DEVICE_DEFAULT:
                    Post(this, new CRequest(CRequest.TYPE.DEVICE_PROBE) { Done = onRestoreProbed });
                    break;
                case CMenu.TASK.DEVICE_UPDATE:
                    m_update.setGangMode(false);
                    Show(m_update.onTabVisibleChanged, TOPIC.tasks);
                    break;
                case CMenu.TASK.DEVICE_DLNB:
                    string lnb = new CFileDialog().open("dLNB file", CFileDialog.EXT.LNB);
                    if (lnb != null)
                    {
                        // A null chain means the file held no dLNB update.
                        CRequest chain = CRequestParser.Dlnb(CProbeFilter.load(lnb));
                        if (chain != null)
                            Post(this, chain);
                        else
                            Module1.showError("No dLNB update in " + lnb);
                    }
                    break;
                case CMenu.TASK.PROGRAMMER_DEFAULT:
                    // Restored only after the user confirms.
                    if (Module1.askYesNo(this, "Restore the default settings of the programmer?"))
                        m_prog.setDefault();
                    break;
            }
        }

        private void onSetupItemClicked(CMenu.SETUP setup)
        {
            CDevice dev = m_dev;
            // With no device loaded, setup items do nothing and RefreshDevice, which needs m_dev,
            // is skipped.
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
                    // Both legacy items use independent outputs; Legacy is set after setOutput, on
                    // the configuration it leaves.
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
                // A switch takes all four wideband inputs, any other type the AB pair.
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
                    // The dialog edits lof, which is written back through the property only on OK.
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
            // Reached for every item, also after a cancelled dialog or an item with no case.
            RefreshDevice();
        }

        private void onDebugItemClicked(CMenu.DEBUG debug)
        {
            switch (debug)
            {
                case CMenu.DEBUG.CONSOLE:
                    showConsole();
                    break;
                case CMenu.DEBUG.SNIFFER:
                    showConsole();
                    // The sniffer item toggles: the first click starts the task, the next one
                    // breaks it.
                    if (m_sniffer == null)
                    {
                        m_sniffer = new CRequest(CRequest.TYPE.SNIFFER_TASK, true);
                        Post(this, m_sniffer);
                    }
                    else
                    {
                        m_sniffer.Break();
                        m_sniffer = null;
                    }
                    break;
                case CMenu.DEBUG.PROGRAMMER:
                    Show(m_prog.onTabVisibleChanged, TOPIC.installation);
                    break;
                case CMenu.DEBUG.DSQ_FILE_SINGLE:
                    string dsq = new CFileDialog().open("Send DiSEqC file", CFileDialog.EXT.DSQ);
                    // A cancelled dialog or a file that gives no request posts nothing and shows
                    // no error.
                    CRequest frames = dsq != null ? CProbeFilter.load(dsq) : null;
                    if (frames != null)
                        Post(this, frames);
                    break;
                case CMenu.DEBUG.DSQ_FILE_GANG:
                    m_update.setGangMode(true);
                    Show(m_update.onTabVisibleChanged, TOPIC.tasks);
                    break;
                case CMenu.DEBUG.FRAME_GENERATOR:
                    Show(m_frames.onTabVisibleChanged, TOPIC.troubleshooting);
                    break;
                case CMenu.DEBUG.SELFTEST:
                    Show(m_selftest.onTabVisibleChanged, TOPIC.troubleshooting);
                    break;
                case CMenu.DEBUG.DUMP_CONFIG:
                    CFileDialog.File dump = new CFileDialog().save("Dump configuration", new[] { CFileDialog.EXT.BIN });
                    if (dump != null)
                        Post(this, new CRequest(CRequest.TYPE.DEVICE_DUMP) { Filename = dump.name });
                    break;
                case CMenu.DEBUG.SCRIPT_FILE:
                    string scriptName = new CFileDialog().open("Run script", "Script (*.txt;*.scr)|*.txt;*.scr|All files (*.*)|*.*");
                    if (scriptName != null)
                    {
                        showConsole();
                        Post(this, new CRequest(CRequest.TYPE.SCRIPT) { Filename = scriptName });
                    }
                    break;
                case CMenu.DEBUG.SCRIPT_SUMMARY:
                    // The configuration being edited, as the DiSEqC script that writes it.
                    if (m_dev == null)
                        break;
                    CFileDialog.File file = new CFileDialog().save("Generate script", new[] { CFileDialog.EXT.DSQ });
                    // Nothing is written when the save dialog is cancelled; otherwise each filter
                    // of the chain, followed through Next, becomes one line holding its send
                    // buffer.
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

        /// <summary>Task > Test > Communication: what the probe found.</summary>
        private void onCommunication(CRequest req)
        {
            // The completion handler builds the text and ui shows it on the window's thread,
            // whatever thread calls Done.
            CVersion.Probe p = req.Probe;
            // The model is named only when exactly one device was recognised; otherwise it reads
            // "unknown".
            ui(() => Module1.showMessage(p != null && p.Answer
                ? "Device answering\nModel: " + (p.Devices != null && p.Devices.Length == 1 ? p.Devices[0].ToString() : "unknown")
                  + "\nFirmware: " + CStringConverter.firmware(p.Firmware, '.') + "\nConfiguration: " + CStringConverter.firmware(p.Configuration, '.')
                  + "\nName: " + p.FriendlyName
                : "No answer from device"));
        }

        /// <summary>
        /// Task > Restore: once confirmed, the device restores the factory database of its input
        /// type and restarts.
        /// </summary>
        private void onRestoreProbed(CRequest req)
        {
            CVersion.Probe p = req.Probe;
            ui(() =>
            {
                // Restoring needs exactly one recognised device, whose input type picks the
                // factory database.
                if (p == null || p.Devices == null || p.Devices.Length != 1)
                {
                    Module1.showError("The connected device was not properly recognized");
                    return;
                }
                if (!Module1.askYesNo(this, "Restore the factory configuration of the device " + p.Devices[0] + "?"))
                    return;
                var reset = new CLornerexResetDB();
                reset.Input = factoryInput(p.Devices[0].Config.Input);
                // The two filters run in this order: the database reset, then the reset frame.
                var restore = new CRequest(new CFilter[] { reset, new CFrameReset() });
                // ResultCode 0 is reported as success, any other value as failure.
                restore.Done = r => ui(() => Module1.showMessage(r.ResultCode == 0 ? "The factory configuration is restored" : "The device did not restore its factory configuration"));
                Post(this, restore);
            });
        }

        private static FactoryResetInput factoryInput(CDevConfig.INPUT input)
        {
            switch (input)
            {
                case CDevConfig.INPUT.QUATTRO_A: return FactoryResetInput.DB0_Quattro_A;
                case CDevConfig.INPUT.QUATTRO_B: return FactoryResetInput.DB0_Quattro_B;
                case CDevConfig.INPUT.QUATTRO_C: return FactoryResetInput.DB0_Quattro_C;
                case CDevConfig.INPUT.QUATTRO_D: return FactoryResetInput.DB0_Quattro_D;
                case CDevConfig.INPUT.WIDEBAND_AB: return FactoryResetInput.DB1_Wideband_AB;
                case CDevConfig.INPUT.WIDEBAND_CD: return FactoryResetInput.DB1_Wideband_CD;
            }
            // Inputs without a case of their own get the wideband or the quattro default,
            // whichever isWideBand chooses.
            return CDevConfig.isWideBand(input) ? FactoryResetInput.DB1_Wideband_Default : FactoryResetInput.DB0_Quattro_Default;
        }

        private void onViewItemClicked(CMenu.VIEW view)
        {
            // Only the advanced-mode item acts, and only with a device loaded: the configuration
            // view is given the device again.
            if (view == CMenu.VIEW.ADVANCED_MODE && m_dev != null)
                m_cfg.setConfig(m_dev);
        }

        private void onHelpItemClicked(CMenu.HELP help)
        {
            // F1 opens the page of the topic last set by Show or onHelpTopic.
            if (help == CMenu.HELP.F1)
                Help.ShowHelp(this, helpProvider.HelpNamespace, HelpNavigator.Topic, m_topic + ".htm");
            else if (help == CMenu.HELP.REGISTER)
            {
                // Registration is done at the manufacturer's site, the link About shows.
                string url = m_res.Get(CResource.STRING.URL);
                if (url != null)
                    System.Diagnostics.Process.Start(url);
                else
                    Module1.showMessage("No registration link is configured for this program.");
            }
            else if (help == CMenu.HELP.ABOUT)
            {
                // A firmware update is posted only when the About dialog ends with OK and a
                // firmware file is available.
                using (var about = new About(m_res, m_worker.Dll, m_worker.Firmware))
                    if (about.ShowDialog(this) == DialogResult.OK && m_res.getFwFile() != null)
                        Post(this, new CFwUpdateRequest(m_res.getFwFile()));
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The window closes once the worker has stopped and released the programmer.
            if (!m_worker.Stopped())
            {
                // The first close is cancelled while the worker stops; the worker's Exit event
                // then calls Close again, which gets past this test.
                e.Cancel = true;
                m_worker.Stop();
                return;
            }
            AppSettings settings = AppSettings.Default;
            // Size is saved only from the normal state, so a maximized size does not replace it.
            if (WindowState == FormWindowState.Normal)
                settings.ClientSize = ClientSize;
            // A minimized window is saved as normal so the next start does not open minimized.
            settings.WindowState = WindowState == FormWindowState.Minimized ? FormWindowState.Normal : WindowState;
            settings.Save();
            base.OnFormClosing(e);
        }
    }
}
