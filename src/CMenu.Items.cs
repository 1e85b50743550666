/*
 * Builds the setup entries of the menu from a table of string ids and defines two menu item types
 * that carry their task or setup id. createSetupItem looks up an entry's label and tooltip ids in
 * SETUP_TEXT and resolves them through m_resource. It wires every setup item to setupEvHandler, so
 * one handler serves all of them and the id each item carries is what tells them apart. Any SETUP
 * value passed to createSetupItem needs a row in the table.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

public partial class CMenu
{
    #region CMenu_Items

    /// <summary>
    /// Text and tooltip ids of each setup item. The wideband A to D items have no strings of their
    /// own and take those of the quattro satellites.
    /// </summary>
    private static readonly Dictionary<SETUP, CResource.STRING[]> SETUP_TEXT = new Dictionary<SETUP, CResource.STRING[]>
    {
        { SETUP.UNICABLE, new[] { CResource.STRING.MENU_SETUP_MODE_UNICABLE, CResource.STRING.TOOLTIP_MENU_SETUP_MODE_UNICABLE } },
        { SETUP.UNICABLE_INDEPENDENT, new[] { CResource.STRING.MENU_SETUP_MODE_UNICABLE_INDEPENDENT, CResource.STRING.TOOLTIP_MENU_SETUP_MODE_UNICABLE_INDEPENDENT } },
        { SETUP.UNICABLE_SHARED, new[] { CResource.STRING.MENU_SETUP_MODE_UNICABLE_SHARED, CResource.STRING.TOOLTIP_MENU_SETUP_MODE_UNICABLE_SHARED } },
        { SETUP.UNICABLE_LEGACY, new[] { CResource.STRING.MENU_SETUP_MODE_UNICABLE_LEGACY, CResource.STRING.TOOLTIP_MENU_SETUP_MODE_UNICABLE_LEGACY } },
        { SETUP.STATIC, new[] { CResource.STRING.MENU_SETUP_MODE_STATIC, CResource.STRING.TOOLTIP_MENU_SETUP_MODE_STATIC } },
        { SETUP.STATIC_INDEPENDENT, new[] { CResource.STRING.MENU_SETUP_MODE_STATIC_INDEPENDENT, CResource.STRING.TOOLTIP_MENU_SETUP_MODE_STATIC_INDEPENDENT } },
        { SETUP.STATIC_SHARED, new[] { CResource.STRING.MENU_SETUP_MODE_STATIC_SHARED, CResource.STRING.TOOLTIP_MENU_SETUP_MODE_STATIC_SHARED } },
        { SETUP.STATIC_LEGACY, new[] { CResource.STRING.MENU_SETUP_MODE_STATIC_LEGACY, CResource.STRING.TOOLTIP_MENU_SETUP_MODE_STATIC_LEGACY } },
        { SETUP.QUATTRO, new[] { CResource.STRING.MENU_SETUP_INPUT_QUATTRO, CResource.STRING.TOOLTIP_MENU_SETUP_INPUT_QUATTRO } },
        { SETUP.QUATTRO_ABCD, new[] { CResource.STRING.MENU_SETUP_INPUT_SAT_ABCD, CResource.STRING.TOOLTIP_MENU_SETUP_INPUT_QUATTRO_ABCD } },
        { SETUP.QUATTRO_A, new[] { CResource.STRING.MENU_SETUP_INPUT_QUATTRO_A, CResource.STRING.TOOLTIP_MENU_SETUP_INPUT_QUATTRO_A } },
        { SETUP.QUATTRO_B, new[] { CResource.STRING.MENU_SETUP_INPUT_QUATTRO_B, CResource.STRING.TOOLTIP_MENU_SETUP_INPUT_QUATTRO_B } },
        { SETUP.QUATTRO_C, new[] { CResource.STRING.MENU_SETUP_INPUT_QUATTRO_C, CResource.STRING.TOOLTIP_MENU_SETUP_INPUT_QUATTRO_C } },
        { SETUP.QUATTRO_D, new[] { CResource.STRING.MENU_SETUP_INPUT_QUATTRO_D, CResource.STRING.TOOLTIP_MENU_SETUP_INPUT_QUATTRO_D } },
        { SETUP.WIDEBAND, new[] { CResource.STRING.MENU_SETUP_INPUT_WIDEBAND, CResource.STRING.TOOLTIP_MENU_SETUP_INPUT_WIDEBAND } },
        { SETUP.WIDEBAND_A, new[] { CResource.STRING.MENU_SETUP_INPUT_QUATTRO_A, CResource.STRING.EMPTY } },
        { SETUP.WIDEBAND_B, new[] { CResource.STRING.MENU_SETUP_INPUT_QUATTRO_B, CResource.STRING.EMPTY } },
        { SETUP.WIDEBAND_C, new[] { CResource.STRING.MENU_SETUP_INPUT_QUATTRO_C, CResource.STRING.EMPTY } },
        { SETUP.WIDEBAND_D, new[] { CResource.STRING.MENU_SETUP_INPUT_QUATTRO_D, CResource.STRING.EMPTY } },
        { SETUP.WIDEBAND_ABCD, new[] { CResource.STRING.MENU_SETUP_INPUT_SAT_ABCD, CResource.STRING.EMPTY } },
        { SETUP.WIDEBAND_AB, new[] { CResource.STRING.MENU_SETUP_INPUT_WIDEBAND_AB, CResource.STRING.TOOLTIP_MENU_SETUP_INPUT_WIDEBAND_AB } },
        { SETUP.WIDEBAND_CD, new[] { CResource.STRING.MENU_SETUP_INPUT_WIDEBAND_CD, CResource.STRING.TOOLTIP_MENU_SETUP_INPUT_WIDEBAND_CD } },
        { SETUP.LEGACY, new[] { CResource.STRING.MENU_SETUP_LEGACY, CResource.STRING.TOOLTIP_MENU_SETUP_LEGACY } },
        { SETUP.REMAP, new[] { CResource.STRING.MENU_SETUP_REMAP, CResource.STRING.TOOLTIP_MENU_SETUP_REMAP } },
        { SETUP.DLNB, new[] { CResource.STRING.MENU_SETUP_DLNB, CResource.STRING.TOOLTIP_MENU_SETUP_DLNB } },
        { SETUP.GAIN, new[] { CResource.STRING.MENU_SETUP_GAIN, CResource.STRING.TOOLTIP_MENU_SETUP_GAIN } },
    };

    /// <summary>
    /// Builds a setup item that reports its id through the shared setup handler, with its tooltip
    /// when it has one.
    /// </summary>
    private ToolStripMenuItem createSetupItem(SETUP id)
    {
        // The dictionary indexer throws KeyNotFoundException for a SETUP id with no row, so a new
        // setup id must be added to SETUP_TEXT before an item is built for it.
        CResource.STRING[] text = SETUP_TEXT[id];
        // Index 0 of each row is the label and index 1 is the tooltip.
        ToolStripMenuItem item = new SetupMenuItem(id, this.m_resource.get(text[0]), this.setupEvHandler);
        // Only a tooltip id above zero is resolved and attached; otherwise the item gets no
        // tooltip text.
        if (text[1] > 0)
        {
            item.ToolTipText = this.m_resource.get(text[1]);
            item.AutoToolTip = true;
        }
        return item;
    }
    #endregion
}

/// <summary>
/// Task menu item that carries its TASK id.
/// </summary>
public class TaskMenuItem : ToolStripMenuItem
{
    /// <summary>
    /// Set once by the constructor and left public, so code holding the item can read which task it
    /// stands for.
    /// </summary>
    public CMenu.TASK taskID;

    /// <summary>
    /// The base constructor gets no image, only the text and the click handler.
    /// </summary>
    public TaskMenuItem(CMenu.TASK id, string text, EventHandler click)
        : base(text, null, click)
    {
        taskID = id;
    }
}

/// <summary>
/// Setup menu item that carries its SETUP id.
/// </summary>
public class SetupMenuItem : ToolStripMenuItem
{
    /// <summary>
    /// Set once by the constructor and left public, so code holding the item can read which setup
    /// entry it stands for.
    /// </summary>
    public CMenu.SETUP setupID;

    public SetupMenuItem(CMenu.SETUP id, string text, EventHandler click)
        : base(text, null, click)
    {
        setupID = id;
    }
}
