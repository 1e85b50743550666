/*
 * Builds the application's Windows Forms menu bar with Task, Setup, Debug, View and Help menus,
 * using localized text and tooltips from CResource, and turns clicks on its items into typed
 * events that carry enum values. Task and setup items share one handler per menu and carry their
 * own ID, which the handler reads back. Debug, view and help clicks are matched by comparing the
 * sender against the stored item fields. After construction, onDeviceChanged reshapes the Setup
 * menu for the current device and remembers it, so toggling advanced mode can rebuild the menu.
 * onProgrammerDetection enables or disables the items that need a programmer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

public partial class CMenu
{
    #region CMenu_CONSTRUCTOR

    /// <summary>
    /// Builds every item, attaches them to their parent dropdowns and finally adds the five
    /// top-level menus to the given strip. Feature visibility depends on the global Module1 flags
    /// as they stand at this moment. The Setup menu stays hidden until onDeviceChanged receives a
    /// device.
    /// </summary>
    public CMenu(CResource resource, MenuStrip menu)
    {
        #region INITIALIZE

        m_resource = resource;
        m_menu = menu;

        // These shared handlers must exist before any createTaskItem or createSetupItem call,
        // because createTaskItem passes this.taskEvHandler to each new item. Assigning them later
        // would leave the earlier items holding a null handler.
        this.taskEvHandler = new EventHandler(this.onTaskClick);
        this.setupEvHandler = new EventHandler(this.onSetupClick);

        // Parent items such as Task, Edit and Test get no click handler. Only their leaf items
        // raise events.
        this.menuItem_task = new ToolStripMenuItem(m_resource.get(CResource.STRING.MENU_TASK));

        // createTaskItem attaches the TASK id, the localized text and an optional tooltip.
        // onTaskClick later reads the id back from the item.
        this.menuItem_task_create = this.createTaskItem(TASK.CREATE,
                            CResource.STRING.MENU_TASK_CREATE, CResource.STRING.TOOLTIP_MENU_TASK_CREATE);

        this.menuItem_task_edit = new ToolStripMenuItem(m_resource.get(CResource.STRING.MENU_TASK_EDIT));
        this.menuItem_task_edit_file = this.createTaskItem(TASK.EDIT_FILE,
                            CResource.STRING.MENU_TASK_EDIT_FILE, CResource.STRING.TOOLTIP_MENU_TASK_EDIT_FILE);
        this.menuItem_task_edit_device = this.createTaskItem(TASK.EDIT_DEVICE,
                            CResource.STRING.MENU_TASK_EDIT_DEVICE, CResource.STRING.TOOLTIP_MENU_TASK_EDIT_DEVICE);
        this.menuItem_task_edit_eeprom = this.createTaskItem(TASK.EDIT_PROGRAMMER,
                            CResource.STRING.MENU_TASK_EDIT_PROGRAMMER, CResource.STRING.TOOLTIP_MENU_TASK_EDIT_PROGRAMMER);

        this.menuItem_task_test = new ToolStripMenuItem(m_resource.get(CResource.STRING.MENU_TASK_TEST));
        this.menuItem_task_test_comm = this.createTaskItem(TASK.TEST_COMMUNICATION,
                            CResource.STRING.MENU_TASK_TEST_COMMUNICATION, CResource.STRING.TOOLTIP_MENU_TASK_TEST_COMMUNICATION);
        this.menuItem_task_test_ub = this.createTaskItem(TASK.TEST_USERBAND,
                            CResource.STRING.MENU_TASK_TEST_UB, CResource.STRING.TOOLTIP_MENU_TASK_TEST_UB);
        this.menuItem_task_test_status = this.createTaskItem(TASK.DEVICE_STATUS,
                            CResource.STRING.MENU_TASK_TEST_STATUS, CResource.STRING.TOOLTIP_MENU_TASK_TEST_STATUS);

        this.menuItem_task_restore = this.createTaskItem(TASK.DEVICE_DEFAULT,
                            CResource.STRING.MENU_TASK_RESTORE, CResource.STRING.TOOLTIP_MENU_TASK_RESTORE);
        this.menuItem_task_update = this.createTaskItem(TASK.DEVICE_UPDATE,
                            CResource.STRING.MENU_TASK_UPDATE, CResource.STRING.TOOLTIP_MENU_TASK_UPDATE);
        this.menuItem_task_dlnb = this.createTaskItem(TASK.DEVICE_DLNB,
            CResource.STRING.MENU_TASK_DLNB, CResource.STRING.TOOLTIP_MENU_TASK_DLNB);
        this.menuItem_task_reset_UCIIP = this.createTaskItem(TASK.PROGRAMMER_DEFAULT,
                            CResource.STRING.MENU_TASK_RESTORE_PROGRAMMER, CResource.STRING.TOOLTIP_MENU_TASK_RESTORE_PROGRAMMER);

        this.menuItem_setup = new ToolStripMenuItem(m_resource.get(CResource.STRING.MENU_SETUP));
        // Hidden because its content depends on a device. onDeviceChanged shows it only for a
        // non-null device.
        this.menuItem_setup.Visible = false;

        this.menuItem_setup_mode_unicable = this.createSetupItem(SETUP.UNICABLE);
        this.menuItem_setup_mode_unicable_independent = this.createSetupItem(SETUP.UNICABLE_INDEPENDENT);
        this.menuItem_setup_mode_unicable_shared = this.createSetupItem(SETUP.UNICABLE_SHARED);
        this.menuItem_setup_mode_unicable_legacy = this.createSetupItem(SETUP.UNICABLE_LEGACY);
        this.menuItem_setup_mode_static = this.createSetupItem(SETUP.STATIC);
        this.menuItem_setup_mode_static_independent = this.createSetupItem(SETUP.STATIC_INDEPENDENT);
        this.menuItem_setup_mode_static_shared = this.createSetupItem(SETUP.STATIC_SHARED);

        this.menu_toolStripSeparator_setup_input = new ToolStripSeparator();
        this.menuItem_setup_input_quattro = this.createSetupItem(SETUP.QUATTRO);
        this.menuItem_setup_input_quattro_ABCD = this.createSetupItem(SETUP.QUATTRO_ABCD);
        this.menuItem_setup_input_quattro_A = this.createSetupItem(SETUP.QUATTRO_A);
        this.menuItem_setup_input_quattro_B = this.createSetupItem(SETUP.QUATTRO_B);
        this.menuItem_setup_input_quattro_C = this.createSetupItem(SETUP.QUATTRO_C);
        this.menuItem_setup_input_quattro_D = this.createSetupItem(SETUP.QUATTRO_D);
        this.menuItem_setup_input_wideband = this.createSetupItem(SETUP.WIDEBAND);
        this.menuItem_setup_input_wideband_ABCD = this.createSetupItem(SETUP.WIDEBAND_ABCD);
        this.menuItem_setup_input_wideband_AB = this.createSetupItem(SETUP.WIDEBAND_AB);
        this.menuItem_setup_input_wideband_CD = this.createSetupItem(SETUP.WIDEBAND_CD);
        // Index 0 reuses the wideband ABCD item created above, and indexes 1 to 4 are the
        // single-port A to D items. The A to D items have no fields of their own, so this array is
        // their only reference. onDeviceChanged puts this set into the wideband submenu only for
        // switch devices.
        this.lnbWidebandItems = new ToolStripMenuItem[]{
            this.menuItem_setup_input_wideband_ABCD,
            this.createSetupItem(SETUP.WIDEBAND_A), 
            this.createSetupItem(SETUP.WIDEBAND_B), 
            this.createSetupItem(SETUP.WIDEBAND_C), 
            this.createSetupItem(SETUP.WIDEBAND_D)};

        // These two are built directly with literal text and the shared setup handler.
        // onSetupClick then reports them through their setupID, just like the items from
        // createSetupItem.
        this.menu_item_setup_LOF = new SetupMenuItem(SETUP.LOF, "Edit local oscillator frequencies", setupEvHandler);
        this.menu_item_setup_InputPorts = new SetupMenuItem(SETUP.INPUT_PORTS_MAP, "Input ports assignment", setupEvHandler);

        this.menuItem_setup_legacy = this.createSetupItem(SETUP.LEGACY);
        this.menuItem_setup_remap = this.createSetupItem(SETUP.REMAP);
        this.menuItem_setup_dlnb = this.createSetupItem(SETUP.DLNB);
        this.menu_toolStripSeparator_setup_gain = new ToolStripSeparator();
        this.menuItem_setup_gain = this.createSetupItem(SETUP.GAIN);

        // Debug, view and help items keep their handlers in locals. Their handler methods tell the
        // items apart by comparing the sender with the item fields, so the items carry no ID.
        EventHandler debugEvHandler = new EventHandler(this.onDebugClick);
        this.menuItem_debug = new ToolStripMenuItem(m_resource.get(CResource.STRING.MENU_DEBUG));
        this.menuItem_debug_console = new ToolStripMenuItem(
                                m_resource.get(CResource.STRING.MENU_DEBUG_CONSOLE), null, debugEvHandler);
        this.menuItem_debug_sniffer = new ToolStripMenuItem(
                                "Sniffer", null, debugEvHandler);
        this.menuItem_debug_programmer = new ToolStripMenuItem(
                                m_resource.get(CResource.STRING.MENU_DEBUG_PROGRAMMER), null, debugEvHandler);
        this.menuItem_debug_dsq = new ToolStripMenuItem(
                                m_resource.get(CResource.STRING.MENU_DEBUG_SEND_DSQ), null, debugEvHandler);
        this.menuItem_debug_dsq_gang = new ToolStripMenuItem(
                                m_resource.get(CResource.STRING.MENU_DEBUG_SEND_DSQ_GANG), null, debugEvHandler);
        this.menuItem_debug_script = new ToolStripMenuItem(
                                m_resource.get(CResource.STRING.MENU_DEBUG_GENERATE_SCRIPT), null, debugEvHandler);
        this.menuItem_debug_test = new ToolStripMenuItem(
                                m_resource.get(CResource.STRING.MENU_DEBUG_RUN_SCRIPT), null, debugEvHandler);
        this.menuItem_debug_frames = new ToolStripMenuItem(
                                m_resource.get(CResource.STRING.MENU_DEBUG_GENERATE_FRAME), null, debugEvHandler);
        this.menuItem_debug_selftest = new ToolStripMenuItem(
                                m_resource.get(CResource.STRING.MENU_DEBUG_SELF_TEST), null, debugEvHandler);
        this.menuItem_debug_dump_cfg = new ToolStripMenuItem(
                                m_resource.get(CResource.STRING.MENU_DEBUG_DUMP_CFG), null, debugEvHandler);
        this.menuItem_debug_update_folder = new ToolStripMenuItem(
                                m_resource.get(CResource.STRING.MENU_DEBUG_UPDATE_FOLDER), null, debugEvHandler);

        // The View menu has a single toggle. onViewClick flips the global advanced-mode flag and
        // mirrors it in this item's check mark.
        EventHandler viewEvHandler = new EventHandler(this.onViewClick);
        this.menuItem_view = new ToolStripMenuItem("View");
        this.menuItem_viewAdvMode = new ToolStripMenuItem("Advanced mode", null, viewEvHandler);
        this.menuItem_view.DropDownItems.Add(this.menuItem_viewAdvMode);

        EventHandler helpEvHandler = new EventHandler(this.onHelpClick);
        this.menuItem_help = new ToolStripMenuItem(m_resource.get(CResource.STRING.MENU_HELP));
        this.menuItem_help_help = new ToolStripMenuItem(
                                m_resource.get(CResource.STRING.MENU_HELP_F1), m_resource.get(CResource.ICON.HELP),
                                helpEvHandler);
        this.menuItem_help_about = new ToolStripMenuItem(
                                m_resource.get(CResource.STRING.MENU_HELP_ABOUT), null, helpEvHandler);
        this.menuItem_help_register = new ToolStripMenuItem("Register product", null, helpEvHandler);

        // This fixes the Task dropdown order, with separators between creation and editing and
        // testing, the device actions, and the programmer reset.
        this.menuItem_task.DropDownItems.AddRange(new ToolStripItem[] {
            menuItem_task_create,
            menuItem_task_edit,
            menuItem_task_test,
            new ToolStripSeparator(),
            menuItem_task_restore,
            menuItem_task_update,
            menuItem_task_dlnb,
            new ToolStripSeparator(),
            menuItem_task_reset_UCIIP});
        this.menuItem_task_edit.DropDownItems.AddRange(new ToolStripItem[] {
            menuItem_task_edit_file,
            menuItem_task_edit_device,
            menuItem_task_edit_eeprom});
        this.menuItem_task_test.DropDownItems.AddRange(new ToolStripItem[] {
            menuItem_task_test_comm,
            menuItem_task_test_ub,
            menuItem_task_test_status});
        // This is the initial quattro submenu layout. onDeviceChanged clears the submenu and
        // rebuilds it whenever a device is set.
        this.menuItem_setup_input_quattro.DropDownItems.AddRange(new ToolStripItem[] {
            menuItem_setup_input_quattro_ABCD,
            new ToolStripSeparator(),
            menuItem_setup_input_quattro_A,
            menuItem_setup_input_quattro_B,
            menuItem_setup_input_quattro_C,
            menuItem_setup_input_quattro_D});
        this.menuItem_setup_input_wideband.DropDownItems.AddRange(new ToolStripItem[] {
            menuItem_setup_input_wideband_ABCD,
            menuItem_setup_input_wideband_AB,
            menuItem_setup_input_wideband_CD});

        // This is the initial Setup dropdown order. onDeviceChanged later toggles visibility and
        // checks on these same items without reordering them.
        this.menuItem_setup.DropDownItems.AddRange(new ToolStripItem[]{
            menuItem_setup_mode_unicable,
            menuItem_setup_mode_unicable_independent,
            menuItem_setup_mode_unicable_shared,
            menuItem_setup_mode_unicable_legacy,
            menuItem_setup_mode_static,
            menuItem_setup_mode_static_independent,
            menuItem_setup_mode_static_shared,
            menu_toolStripSeparator_setup_input,
            menuItem_setup_input_quattro,
            menuItem_setup_input_wideband,
            menu_item_setup_LOF,
            menu_item_setup_InputPorts,
            new ToolStripSeparator(),
            menuItem_setup_legacy,
            menuItem_setup_remap,
            menuItem_setup_dlnb,
            menu_toolStripSeparator_setup_gain,
            menuItem_setup_gain});
        this.menuItem_debug.DropDownItems.AddRange(new ToolStripItem[] {
            menuItem_debug_console,
            menuItem_debug_sniffer,
            menuItem_debug_programmer,
            menuItem_debug_dsq,
            menuItem_debug_dsq_gang,
            menuItem_debug_script,
            menuItem_debug_test,
            menuItem_debug_frames,
            menuItem_debug_selftest,
            menuItem_debug_dump_cfg,
            menuItem_debug_update_folder});
        this.menuItem_help.DropDownItems.AddRange(new ToolStripItem[] {
            menuItem_help_help,
            menuItem_help_register,
            menuItem_help_about});

        {
            // Tooltips for debug and help items are assigned here one by one, since these items
            // are not built through createTaskItem. The Sniffer item gets none.
            String tooltip;
            tooltip = m_resource.get(CResource.STRING.TOOLTIP_MENU_DEBUG_CONSOLE);
            menuItem_debug_console.AutoToolTip = (true);
            menuItem_debug_console.ToolTipText = (tooltip);
            tooltip = m_resource.get(CResource.STRING.TOOLTIP_MENU_DEBUG_PROGRAMMER);
            menuItem_debug_programmer.AutoToolTip = (true);
            menuItem_debug_programmer.ToolTipText = (tooltip);
            tooltip = m_resource.get(CResource.STRING.TOOLTIP_MENU_DEBUG_SEND_DSQ);
            menuItem_debug_dsq.AutoToolTip = (true);
            menuItem_debug_dsq.ToolTipText = (tooltip);
            tooltip = m_resource.get(CResource.STRING.TOOLTIP_MENU_DEBUG_SEND_DSQ_GANG);
            menuItem_debug_dsq_gang.AutoToolTip = (true);
            menuItem_debug_dsq_gang.ToolTipText = (tooltip);
            tooltip = m_resource.get(CResource.STRING.TOOLTIP_MENU_DEBUG_GENERATE_SCRIPT);
            menuItem_debug_script.AutoToolTip = (true);
            menuItem_debug_script.ToolTipText = (tooltip);
            tooltip = m_resource.get(CResource.STRING.TOOLTIP_MENU_DEBUG_RUN_SCRIPT);
            menuItem_debug_test.AutoToolTip = (true);
            menuItem_debug_test.ToolTipText = (tooltip);
            tooltip = m_resource.get(CResource.STRING.TOOLTIP_MENU_DEBUG_GENERATE_FRAME);
            menuItem_debug_frames.AutoToolTip = (true);
            menuItem_debug_frames.ToolTipText = (tooltip);
            tooltip = m_resource.get(CResource.STRING.TOOLTIP_MENU_DEBUG_SELF_TEST);
            menuItem_debug_selftest.AutoToolTip = (true);
            menuItem_debug_selftest.ToolTipText = (tooltip);
            tooltip = m_resource.get(CResource.STRING.TOOLTIP_MENU_DEBUG_DUMP_CFG);
            menuItem_debug_dump_cfg.AutoToolTip = (true);
            menuItem_debug_dump_cfg.ToolTipText = (tooltip);
            tooltip = m_resource.get(CResource.STRING.TOOLTIP_MENU_DEBUG_UPDATE_FOLDER);
            menuItem_debug_update_folder.AutoToolTip = (true);
            menuItem_debug_update_folder.ToolTipText = (tooltip);
            tooltip = m_resource.get(CResource.STRING.TOOLTIP_MENU_HELP_F1);
            menuItem_help_help.AutoToolTip = (true);
            menuItem_help_help.ToolTipText = (tooltip);
            tooltip = m_resource.get(CResource.STRING.TOOLTIP_MENU_HELP_ABOUT);
            menuItem_help_about.AutoToolTip = (true);
            menuItem_help_about.ToolTipText = (tooltip);
        }
        // The userband test is hidden in static-only builds. The Debug menu and the run-script
        // item appear only when Module1.FULL_VERSION is set.
        this.menuItem_task_test_ub.Visible = !Module1.STATIC_ONLY;
        this.menuItem_task_dlnb.Visible = true;
        this.menuItem_debug.Visible = Module1.FULL_VERSION;
        this.menuItem_debug_test.Visible = Module1.FULL_VERSION;

        // Layout is suspended while the five menus are added in one batch, then a single layout
        // pass is forced. This avoids relayout after each item.
        menu.SuspendLayout();
        menu.Items.AddRange(new ToolStripItem[] {
            this.menuItem_task,
            this.menuItem_setup,
            this.menuItem_debug,
            this.menuItem_view,
            this.menuItem_help});
        menu.ResumeLayout(false);
        menu.PerformLayout();

        #endregion
    }
    #endregion

    #region CMenu_Methods

    /// <summary>
    /// Keeps the device so onViewClick can call back in after toggling advanced mode. A null device
    /// only hides the Setup menu and clears the stored device; every other item keeps its last
    /// state. For a real device, it sets each setup item's visibility from device capabilities and
    /// global flags, sets check marks from device.Config, and rebuilds the input submenus.
    /// </summary>
    public void onDeviceChanged(CDevice device)
    {
        this.menuItem_setup.Visible = (device != null);
        this.m_device = device;
        if (device != null)
        {
            CDevConfig config = device.Config;

            // Setup Menu >> LO Frequency
            this.menu_item_setup_InputPorts.Visible = Module1.ADVANCED_MODE;
            // LOF editing is shown in advanced mode, and also outside it for one case: a switch
            // whose Os is OS.ENTROPIC.
            this.menu_item_setup_LOF.Visible = ((Module1.ADVANCED_MODE ||
                (device.Os == OS.ENTROPIC && device.Type == CDevice.TYPE.SWITCH)) ? true : false);

            // Setup Menu >> Mode selection -> Unicable:Yes,Static:Yes/No & Mode selection (Input)
            this.menuItem_setup_mode_unicable.Visible = (!Module1.STATIC_ONLY && device.SupportModeDyn);
            // The parent mode item is checked for any dynamic config, and each child is checked
            // only when the output also matches. Example: Mode DYNAMIC with Output SHARED checks
            // both unicable and unicable_shared and leaves the static items unchecked.
            this.menuItem_setup_mode_unicable.Checked = config.Mode == CDevChannel.MODE.DYNAMIC;
            this.menuItem_setup_mode_unicable_independent.Visible = (!Module1.STATIC_ONLY && device.SupportModeDynInde);
            this.menuItem_setup_mode_unicable_independent.Checked =
                config.Mode == CDevChannel.MODE.DYNAMIC && config.Output == CDevConfig.OUTPUT.INDEPENDENT;
            this.menuItem_setup_mode_unicable_shared.Visible = (!Module1.STATIC_ONLY && device.SupportModeDynShared);
            this.menuItem_setup_mode_unicable_shared.Checked =
                config.Mode == CDevChannel.MODE.DYNAMIC && config.Output == CDevConfig.OUTPUT.SHARED;
            // The unicable-legacy entry is always hidden, whatever the device supports.
            this.menuItem_setup_mode_unicable_legacy.Visible = false;

            this.menuItem_setup_mode_static.Visible = (!Module1.STATIC_ONLY && device.SupportModeFix);
            this.menuItem_setup_mode_static.Checked = config.Mode == CDevChannel.MODE.FIXED;
            this.menuItem_setup_mode_static_independent.Visible = (!Module1.STATIC_ONLY && device.SupportModeFixInde);
            this.menuItem_setup_mode_static_independent.Checked =
                config.Mode == CDevChannel.MODE.FIXED && config.Output == CDevConfig.OUTPUT.INDEPENDENT;
            this.menuItem_setup_mode_static_shared.Visible = (!Module1.STATIC_ONLY && device.SupportModeFixShared);
            this.menuItem_setup_mode_static_shared.Checked =
                config.Mode == CDevChannel.MODE.FIXED && config.Output == CDevConfig.OUTPUT.SHARED;

            // The legacy item's text and tooltip are re-read from resources on every call, not
            // only at construction.
            this.menuItem_setup_legacy.Text = m_resource.get(CResource.STRING.MENU_SETUP_LEGACY);
            {
                String tooltip = m_resource.get(CResource.STRING.TOOLTIP_MENU_SETUP_LEGACY);
                this.menuItem_setup_legacy.AutoToolTip = (true);
                this.menuItem_setup_legacy.ToolTipText = (tooltip);
            }
            // The legacy, remap and dlnb items each take three independent settings: visible from
            // a device capability, enabled from the config, and checked from the config's current
            // value.
            this.menuItem_setup_legacy.Enabled = config.SupportLegacy;
            this.menuItem_setup_legacy.Checked = config.Legacy;
            this.menuItem_setup_remap.Visible = device.SupportRemap;
            this.menuItem_setup_remap.Enabled = config.EnableRemap;
            this.menuItem_setup_remap.Checked = config.Remap;
            this.menuItem_setup_dlnb.Visible = device.SupportDlnb;
            this.menuItem_setup_dlnb.Enabled = config.EnableDlnb;
            this.menuItem_setup_dlnb.Checked = config.Dlnb;

            // Setup Menu >> Gain Properties
            this.menu_toolStripSeparator_setup_gain.Visible = Module1.ADVANCED_MODE;
            // Gain editing is enabled when the device has either a DAC attenuation or a power
            // threshold, that is when at least one is non-null. It is shown only in advanced mode.
            this.menuItem_setup_gain.Enabled = (device.DacAttenuation != null) || (device.PowerThreshold != null);
            this.menuItem_setup_gain.Visible = Module1.ADVANCED_MODE;

            // Setup Menu >> Input (Quattro, Wideband)
            bool supportInput = (device.SupportChain || device.SupportWideBand);
            // Outside advanced mode, a FIXED (static) config turns off input selection. Example: a
            // wideband-capable device in FIXED mode with advanced mode off gives supportExtMode
            // false, so the input separator is hidden and neither submenu is filled below.
            bool lNBSupport = (config.Mode != CDevChannel.MODE.FIXED || Module1.ADVANCED_MODE);
            bool supportExtMode = supportInput && lNBSupport;
            this.menu_toolStripSeparator_setup_input.Visible = supportExtMode;

            // *** Generic defines ***
            this.menuItem_setup_input_quattro.Visible = device.SupportChain;
            // The quattro parent is checked for any quattro input, and only the child matching
            // config.Input is checked.
            this.menuItem_setup_input_quattro.Checked = config.isQuattro();
            this.menuItem_setup_input_quattro_ABCD.Checked = (config.Input == CDevConfig.INPUT.QUATTRO_ABCD);
            this.menuItem_setup_input_quattro_A.Checked = (config.Input == CDevConfig.INPUT.QUATTRO_A);
            this.menuItem_setup_input_quattro_B.Checked = (config.Input == CDevConfig.INPUT.QUATTRO_B);
            this.menuItem_setup_input_quattro_C.Checked = (config.Input == CDevConfig.INPUT.QUATTRO_C);
            this.menuItem_setup_input_quattro_D.Checked = (config.Input == CDevConfig.INPUT.QUATTRO_D);
            // *** Generic defines ***
            this.menuItem_setup_input_wideband.Visible = device.SupportWideBand;
            this.menuItem_setup_input_wideband.Checked = config.isWideBand();
            this.menuItem_setup_input_wideband_ABCD.Checked = (config.Input == CDevConfig.INPUT.WIDEBAND_ABCD);
            this.menuItem_setup_input_wideband_AB.Checked = (config.Input == CDevConfig.INPUT.WIDEBAND_AB);
            this.menuItem_setup_input_wideband_CD.Checked = (config.Input == CDevConfig.INPUT.WIDEBAND_CD);

            // On a switch with input selection, only the family matching the current input stays
            // visible, relabelled "Satellite position". A switch without input selection hides
            // both families. Other devices always show the separator and get both resource labels
            // back. The switch branch never restores those labels, so this else branch is the only
            // place they are reset.
            if (device.Type == CDevice.TYPE.SWITCH)
            {
                if (supportExtMode)
                {
                    if (config.isQuattro())
                    {
                        this.menuItem_setup_input_quattro.Text = "Satellite position";
                        this.menuItem_setup_input_wideband.Visible = false;
                    }
                    else if (config.isWideBand())
                    {
                        this.menuItem_setup_input_wideband.Text = "Satellite position";
                        this.menuItem_setup_input_quattro.Visible = false;
                    }
                }
                else this.menuItem_setup_input_quattro.Visible =
                    this.menuItem_setup_input_wideband.Visible = false;
            }
            else
            {
                this.menu_toolStripSeparator_setup_input.Visible = true;
                this.menuItem_setup_input_quattro.Text = m_resource.get(CResource.STRING.MENU_SETUP_INPUT_QUATTRO);
                this.menuItem_setup_input_wideband.Text = m_resource.get(CResource.STRING.MENU_SETUP_INPUT_WIDEBAND);
            }

            // hide unsupported actions
            this.menuItem_setup_input_quattro.DropDownItems.Clear();
            this.menuItem_setup_input_wideband.DropDownItems.Clear();
            if (supportExtMode)
            {
                if (device.Type == CDevice.TYPE.SWITCH)
                {
                    if (config.isWideBand())
                    {
                        // The single-port check marks are set only on this path, because items 1
                        // to 4 of the array are shown nowhere else. Item 0 was already checked
                        // above through the wideband ABCD field.
                        this.lnbWidebandItems[1].Checked = (config.Input == CDevConfig.INPUT.WIDEBAND_A);
                        this.lnbWidebandItems[2].Checked = (config.Input == CDevConfig.INPUT.WIDEBAND_B);
                        this.lnbWidebandItems[3].Checked = (config.Input == CDevConfig.INPUT.WIDEBAND_C);
                        this.lnbWidebandItems[4].Checked = (config.Input == CDevConfig.INPUT.WIDEBAND_D);
                        this.menuItem_setup_input_wideband.DropDownItems.AddRange(this.lnbWidebandItems);
                        // The separator goes in after the first entry, which gives the order ABCD,
                        // separator, A, B, C, D, the same shape as the quattro submenu.
                        this.menuItem_setup_input_wideband.DropDownItems.Insert(
                            1, new ToolStripSeparator());
                    }
                    else this.menuItem_setup_input_quattro.DropDownItems.AddRange(new ToolStripItem[] {
                        this.menuItem_setup_input_quattro_ABCD,
                        new ToolStripSeparator(),
                        this.menuItem_setup_input_quattro_A,
                        this.menuItem_setup_input_quattro_B,
                        this.menuItem_setup_input_quattro_C,
                        this.menuItem_setup_input_quattro_D});
                }
                else
                {
                    // Non-switch devices with input selection get both submenus: quattro with its
                    // single ports, and wideband with ABCD, AB and CD. The A to D wideband items
                    // are left out here.
                    this.menuItem_setup_input_quattro.DropDownItems.AddRange(new ToolStripItem[] {
                        this.menuItem_setup_input_quattro_ABCD,
                        new ToolStripSeparator(),
                        this.menuItem_setup_input_quattro_A,
                        this.menuItem_setup_input_quattro_B,
                        this.menuItem_setup_input_quattro_C,
                        this.menuItem_setup_input_quattro_D});
                    this.menuItem_setup_input_wideband.DropDownItems.AddRange(new ToolStripItem[] {
                        this.menuItem_setup_input_wideband_ABCD,
                        this.menuItem_setup_input_wideband_AB,
                        this.menuItem_setup_input_wideband_CD});
                }
            }
        }
    }
    /// <summary>
    /// Enables or disables, all at once, each task item that needs a detected programmer, plus the
    /// debug Sniffer. Create, Edit-file and the Edit parent are not touched, so they stay usable
    /// without a programmer.
    /// </summary>
    public void onProgrammerDetection(bool detected)
    {
        this.menuItem_task_edit_device.Enabled = detected;
        this.menuItem_task_edit_eeprom.Enabled = detected;
        this.menuItem_task_test.Enabled = detected;
        this.menuItem_task_test_comm.Enabled = detected;
        this.menuItem_task_test_ub.Enabled = detected;
        this.menuItem_task_test_status.Enabled = detected;
        this.menuItem_task_restore.Enabled = detected;
        this.menuItem_task_update.Enabled = detected;
        this.menuItem_task_dlnb.Enabled = detected;
        this.menuItem_task_reset_UCIIP.Enabled = detected;
        this.menuItem_debug_sniffer.Enabled = detected;
    }
    #endregion

    #region CMenu_EventHandler

    /// <summary>
    /// Forwards the TASK id stored on the clicked item. A sender that is not a TaskMenuItem, or an
    /// event with no subscribers, produces nothing.
    /// </summary>
    private void onTaskClick(Object sender, EventArgs e)
    {
        TaskMenuItem item = sender as TaskMenuItem;
        if (item != null)
        {
            if (this.TaskItemClicked != null)
                this.TaskItemClicked(item.taskID);
        }
    }
    /// <summary>
    /// The wideband parent is checked before the generic path so that clicking it while it holds
    /// child entries raises nothing. It reports SETUP.WIDEBAND only when onDeviceChanged left its
    /// dropdown empty. Any other SetupMenuItem reports its own setupID.
    /// </summary>
    private void onSetupClick(Object sender, EventArgs e)
    {
        SetupMenuItem item = sender as SetupMenuItem;
        if (sender == this.menuItem_setup_input_wideband)
        {
            if (this.menuItem_setup_input_wideband.DropDown.Items.Count == 0)
            {
                if (this.SetupItemClicked != null)
                    this.SetupItemClicked(SETUP.WIDEBAND);
            }
        }
        else if (item != null)
        {
            if (this.SetupItemClicked != null)
                this.SetupItemClicked(item.setupID);
        }
    }
    /// <summary>
    /// Flips the global advanced-mode flag for the whole program and mirrors it in the check mark.
    /// With a stored device, it re-runs onDeviceChanged so the advanced-only items appear or
    /// disappear, then raises ViewItemClicked. Without a device, no event is raised. The warning
    /// message appears on every switch into advanced mode, whether or not a device is present.
    /// </summary>
    private void onViewClick(Object sender, EventArgs e)
    {
        if (sender == this.menuItem_viewAdvMode)
        {
            Module1.ADVANCED_MODE = !Module1.ADVANCED_MODE;
            menuItem_viewAdvMode.Checked = Module1.ADVANCED_MODE;
            CDevice device = this.m_device;
            if (device != null)
            {
                onDeviceChanged(device);
                if (this.ViewItemClicked != null)
                    this.ViewItemClicked(VIEW.ADVANCED_MODE);
            }

            // Advanced mode
            if (Module1.ADVANCED_MODE)
                Module1.showMessage("You have enabled the advanced editing mode, be aware that this feature allows modifying additional parameters of the device, that might cause the product to run in experimental mode.");
        }
    }
    /// <summary>
    /// Maps the clicked item to its DEBUG value by comparing references. A sender matching none of
    /// the fields raises nothing, and each branch checks for subscribers before raising the event.
    /// </summary>
    private void onDebugClick(Object sender, EventArgs e)
    {
        if (sender == this.menuItem_debug_console)
        {
            if (this.DebugItemClicked != null)
                this.DebugItemClicked(DEBUG.CONSOLE);
        }
        else if (sender == this.menuItem_debug_sniffer)
        {
            if (this.DebugItemClicked != null)
                this.DebugItemClicked(DEBUG.SNIFFER);
        }
        else if (sender == this.menuItem_debug_programmer)
        {
            if (this.DebugItemClicked != null)
                this.DebugItemClicked(DEBUG.PROGRAMMER);
        }
        else if (sender == this.menuItem_debug_dsq)
        {
            if (this.DebugItemClicked != null)
                this.DebugItemClicked(DEBUG.DSQ_FILE_SINGLE);
        }
        else if (sender == this.menuItem_debug_dsq_gang)
        {
            if (this.DebugItemClicked != null)
                this.DebugItemClicked(DEBUG.DSQ_FILE_GANG);
        }
        else if (sender == this.menuItem_debug_script)
        {
            if (this.DebugItemClicked != null)
                this.DebugItemClicked(DEBUG.SCRIPT_SUMMARY);
        }
        else if (sender == this.menuItem_debug_test)
        {
            if (this.DebugItemClicked != null)
                this.DebugItemClicked(DEBUG.SCRIPT_FILE);
        }
        else if (sender == this.menuItem_debug_frames)
        {
            if (this.DebugItemClicked != null)
                this.DebugItemClicked(DEBUG.FRAME_GENERATOR);
        }
        else if (sender == this.menuItem_debug_selftest)
        {
            if (this.DebugItemClicked != null)
                this.DebugItemClicked(DEBUG.SELFTEST);
        }
        else if (sender == this.menuItem_debug_dump_cfg)
        {
            if (this.DebugItemClicked != null)
                this.DebugItemClicked(DEBUG.DUMP_CONFIG);
        }
        else if (sender == this.menuItem_debug_update_folder)
        {
            if (this.DebugItemClicked != null)
                this.DebugItemClicked(DEBUG.UPDATE_FOLDER);
        }
    }
    /// <summary>
    /// Maps the About, Register and F1 items to HELP values by reference comparison. Other senders
    /// are ignored.
    /// </summary>
    private void onHelpClick(Object sender, EventArgs e)
    {
        if (sender == this.menuItem_help_about)
        {
            if (this.HelpItemClicked != null)
                this.HelpItemClicked(HELP.ABOUT);
        }
        else if (sender == this.menuItem_help_register)
        {
            if (this.HelpItemClicked != null)
                this.HelpItemClicked(HELP.REGISTER);
        }
        else if (sender == this.menuItem_help_help)
        {
            if (this.HelpItemClicked != null)
                this.HelpItemClicked(HELP.F1);
        }
    }
    #endregion

    #region CMenu_Events

    /// <summary>
    /// Each value except none is given to exactly one createTaskItem call in the constructor, and
    /// subscribers receive it unchanged through TaskItemClicked.
    /// </summary>
    public enum TASK { CREATE, EDIT_FILE, EDIT_DEVICE, EDIT_PROGRAMMER,
                       TEST_COMMUNICATION, TEST_USERBAND, DEVICE_STATUS,
                       DEVICE_DEFAULT, DEVICE_UPDATE, DEVICE_DLNB, PROGRAMMER_DEFAULT }
    public delegate void TaskItemClickedEventHandler(TASK task);
    public event TaskItemClickedEventHandler TaskItemClicked;

    public enum HELP { ABOUT, REGISTER, F1 }
    public delegate void HelpItemClickedEventHandler(HELP help);
    public event HelpItemClickedEventHandler HelpItemClicked;

    /// <summary>
    /// These are the IDs that Setup clicks report. WIDEBAND can also come from the special
    /// empty-dropdown case in onSetupClick, not only from an item's setupID.
    /// </summary>
    public enum SETUP {
        UNICABLE, UNICABLE_INDEPENDENT, UNICABLE_SHARED, UNICABLE_LEGACY,
        STATIC, STATIC_INDEPENDENT, STATIC_SHARED, STATIC_LEGACY,
        QUATTRO, QUATTRO_ABCD, QUATTRO_A, QUATTRO_B, QUATTRO_C, QUATTRO_D,
        WIDEBAND, WIDEBAND_A, WIDEBAND_B, WIDEBAND_C, WIDEBAND_D, WIDEBAND_ABCD, WIDEBAND_AB, WIDEBAND_CD,
        LOF, INPUT_PORTS_MAP, LEGACY, REMAP, DLNB, GAIN }
    public delegate void SetupItemClickedEventHandler(SETUP setup);
    public event SetupItemClickedEventHandler SetupItemClicked;

    /// <summary>
    /// This is raised only from onViewClick, and only when a device is stored.
    /// </summary>
    public enum VIEW { ADVANCED_MODE }
    public delegate void ViewItemClickedEventHandler(VIEW viewItem);
    public event ViewItemClickedEventHandler ViewItemClicked;

    /// <summary>
    /// Each value corresponds to one debug item field and is raised only from onDebugClick.
    /// </summary>
    public enum DEBUG {
        CONSOLE, SNIFFER, PROGRAMMER, DSQ_FILE_SINGLE, DSQ_FILE_GANG,
        SCRIPT_SUMMARY, SCRIPT_FILE, FRAME_GENERATOR, SELFTEST, DUMP_CONFIG, UPDATE_FOLDER }
    public delegate void DebugItemClickedEventHandler(DEBUG debug);
    public event DebugItemClickedEventHandler DebugItemClicked;
    #endregion

    #region CMenu_Variables
    /// <summary>
    /// This supplies every localized string, tooltip and icon. It is assigned first in the
    /// constructor, before any item is built.
    /// </summary>
    private CResource m_resource;
    private MenuStrip m_menu;
    /// <summary>
    /// This is the device from the last onDeviceChanged call, possibly null. onViewClick uses it to
    /// refresh the menu after toggling advanced mode.
    /// </summary>
    private CDevice m_device;

    // Optim. global event (listener instead than calling each time new instance)
    private EventHandler taskEvHandler, setupEvHandler;

    private ToolStripMenuItem menuItem_task;
        private ToolStripMenuItem menuItem_task_create;
        private ToolStripMenuItem menuItem_task_edit;
            private ToolStripMenuItem menuItem_task_edit_file;
            private ToolStripMenuItem menuItem_task_edit_device;
            private ToolStripMenuItem menuItem_task_edit_eeprom;
        private ToolStripMenuItem menuItem_task_test;
            private ToolStripMenuItem menuItem_task_test_comm;
            private ToolStripMenuItem menuItem_task_test_ub;
            private ToolStripMenuItem menuItem_task_test_status;
        private ToolStripMenuItem menuItem_task_restore;
        private ToolStripMenuItem menuItem_task_update;
        private ToolStripMenuItem menuItem_task_dlnb;
        private ToolStripMenuItem menuItem_task_reset_UCIIP;

    private ToolStripMenuItem menuItem_setup;
        // Operation Mode Section
        private ToolStripMenuItem menuItem_setup_mode_unicable;
        private ToolStripMenuItem menuItem_setup_mode_unicable_independent;
        private ToolStripMenuItem menuItem_setup_mode_unicable_shared;
        private ToolStripMenuItem menuItem_setup_mode_unicable_legacy;
        private ToolStripMenuItem menuItem_setup_mode_static;
        private ToolStripMenuItem menuItem_setup_mode_static_independent;
        private ToolStripMenuItem menuItem_setup_mode_static_shared;

        private ToolStripSeparator menu_toolStripSeparator_setup_input;

        private ToolStripMenuItem menuItem_setup_input_quattro;
            private ToolStripMenuItem menuItem_setup_input_quattro_ABCD;
            private ToolStripMenuItem menuItem_setup_input_quattro_A;
            private ToolStripMenuItem menuItem_setup_input_quattro_B;
            private ToolStripMenuItem menuItem_setup_input_quattro_C;
            private ToolStripMenuItem menuItem_setup_input_quattro_D;

        private ToolStripMenuItem menuItem_setup_input_wideband;
            private ToolStripMenuItem menuItem_setup_input_wideband_ABCD;
            private ToolStripMenuItem menuItem_setup_input_wideband_AB;
            private ToolStripMenuItem menuItem_setup_input_wideband_CD;

       /// <summary>
       /// Entry 0 is the same object as menuItem_setup_input_wideband_ABCD. Entries 1 to 4 exist
       /// only here.
       /// </summary>
       private ToolStripMenuItem[] lnbWidebandItems;

       private ToolStripMenuItem menu_item_setup_LOF;
       private ToolStripMenuItem menu_item_setup_InputPorts;
       private ToolStripMenuItem menuItem_setup_legacy;
       private ToolStripMenuItem menuItem_setup_remap;
       private ToolStripMenuItem menuItem_setup_dlnb;
       private ToolStripSeparator menu_toolStripSeparator_setup_gain;
       private ToolStripMenuItem menuItem_setup_gain;

    private ToolStripMenuItem menuItem_debug;
        private ToolStripMenuItem menuItem_debug_console;
        private ToolStripMenuItem menuItem_debug_sniffer;
        private ToolStripMenuItem menuItem_debug_programmer;
        private ToolStripMenuItem menuItem_debug_dsq;
        private ToolStripMenuItem menuItem_debug_dsq_gang;
        private ToolStripMenuItem menuItem_debug_script;
        private ToolStripMenuItem menuItem_debug_test;
        private ToolStripMenuItem menuItem_debug_frames;
        private ToolStripMenuItem menuItem_debug_selftest;
        private ToolStripMenuItem menuItem_debug_dump_cfg;
        private ToolStripMenuItem menuItem_debug_update_folder;

    private ToolStripMenuItem menuItem_view;
        private ToolStripMenuItem menuItem_viewAdvMode;
    private ToolStripMenuItem menuItem_help;
        private ToolStripMenuItem menuItem_help_help;
        private ToolStripMenuItem menuItem_help_about;
        private ToolStripMenuItem menuItem_help_register;
    #endregion

    #region CMenu_Private
    /// <summary>
    /// Wraps the TASK id, the localized text and the shared task handler in a TaskMenuItem. The
    /// tooltip is added only when tipID's underlying value is above zero, so the CResource.STRING
    /// member with value 0 never becomes a tooltip through this method.
    /// </summary>
    private ToolStripMenuItem createTaskItem(TASK id, CResource.STRING strID, CResource.STRING tipID)
    {
        ToolStripMenuItem item = new TaskMenuItem(id, this.m_resource.get(strID), this.taskEvHandler);
        if (tipID > 0)
        {
            item.ToolTipText = this.m_resource.get(tipID);
            item.AutoToolTip = true;
        }
        return item;
    }
    #endregion
}
