/*
 * Lets the user choose, through a grid of numbered checkboxes, which channels of a
 * CDevChannel.Config belong to a group. The instance constructor stores the config, the group and
 * the resources. InitializeComponent then builds the menu strip, button and help provider, and
 * Constructor derives the working group mask, creates the checkboxes and builds the Selection and
 * Help menus. The menu handlers set, clear or invert boxes through bit masks over channel indexes,
 * and the OK button writes box states back into the channel entries before closing.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using COMMON;

namespace UCIIP
{
 public class Output: Form
 {
  /// <summary>
  /// Shared masks, set once by the static constructor and read by menu_toolStripMenuItem_Click.
  /// </summary>
  private static int MASK_ALL;
  private static int MASK_EVEN;
  private MenuStrip menuStrip1;
  private Button button1;
  private HelpProvider helpProvider1;
  private CResource m_resource;
  private CDevChannel.Config m_channelConfig;
  /// <summary>
  /// Group bit mask passed by the caller; Constructor widens it into m_channelsGroup.
  /// </summary>
  private int m_group;
  private int m_channelsGroup;
  private DB_DEV_Config[] m_cfg;
  /// <summary>
  /// Holds one box per channel index, padded to a multiple of four; boxes past m_cfg.Length are
  /// disabled.
  /// </summary>
  private CheckBox[] m_checkBox;
  private ToolStripMenuItem menu_toolStripMenuItem_selection;
  private ToolStripMenuItem menu_toolStripMenuItem_check;
  private ToolStripMenuItem menu_toolStripMenuItem_uncheck;
  private ToolStripMenuItem menu_toolStripMenuItem_invert;
  private ToolStripMenuItem menu_toolStripMenuItem_help;
  /// <summary>
  /// Ten items: indexes 0-4 sit under Check and 5-9 under Uncheck, each set in the order All, Odd,
  /// Even, First Half, Second Half.
  /// </summary>
  private ToolStripMenuItem[] menu_toolStripMenuItem;
  private ToolStripMenuItem menu_toolStripMenuItem_help_f1;
  private Container components;

  public Output(CResource resource, CDevChannel.Config chanCfg, int group)
  {
   m_resource = resource;
   m_channelConfig = chanCfg;
   m_group = group;

   bool flag = false;
   try
   {
    InitializeComponent();
    Constructor();
    flag = true;
   }
   finally
   {
    if (!flag)
     base.Dispose(true);
   }
  }
  #region Destructor
  /// <summary>
  /// Reached only through Dispose(bool), which frees the designer components.
  /// </summary>
  private void DisposeComponents()
  {
   Destructor();
   if(components != null)
    components.Dispose();
  }
  #endregion
  private void InitializeComponent()
  {
   menuStrip1 = new System.Windows.Forms.MenuStrip();
   button1 = new System.Windows.Forms.Button();
   helpProvider1 = new System.Windows.Forms.HelpProvider();
   this.SuspendLayout();

   menuStrip1.Location = new System.Drawing.Point(0, 0);
   menuStrip1.Name = "menuStrip1";
   menuStrip1.Size = new System.Drawing.Size(203, 24);
   menuStrip1.TabIndex = 0;
   menuStrip1.Text = "menuStrip1";

   button1.Location = new System.Drawing.Point(116, 221);
   button1.Name = "button1";
   button1.Size = new System.Drawing.Size(75, 23);
   button1.TabIndex = 1;
   button1.Text = "button1";
   button1.UseVisualStyleBackColor = true;

   helpProvider1.HelpNamespace = "help.chm";

   AutoScaleDimensions = new System.Drawing.SizeF(6.0f, 13.0f);
   AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
   ClientSize = new System.Drawing.Size(210, 252);
   Controls.Add(button1);
   Controls.Add(menuStrip1);
   MainMenuStrip = menuStrip1;
   MaximizeBox = false;
   MinimizeBox = false;
   Name = "Output";
   ShowIcon = false;
   StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;

   ResumeLayout(false);
   PerformLayout();
  }
  #region Button Handlers
  private void button_Click(object sender, EventArgs e)
  {
   int i;
   DB_DEV_Config item;
   // Uses the mask derived in Constructor rather than m_group, so a checked channel receives every
   // group bit it shares with the available channels.
   int group = m_channelsGroup;

   for (i = 0; i < m_cfg.Length; i++)
   {
    // In ALIGN mode a checked channel gets the group and becomes available, while an unchecked one
    // only becomes unavailable and keeps its Group.
    if (m_channelConfig.mode == CDevChannel.MODE.ALIGN)
    {
     if (m_checkBox[i].Checked)
     {
      m_cfg[i].Group =  group;
      m_cfg[i].Available = true;                                
     }
     else 
      m_cfg[i].Available = false;                              
    }
    else
    {
     if (m_checkBox[i].Checked)
       m_cfg[i].Group = group;        
     else 
     {
      item = m_cfg[i];
      item.Group = item.Group & ~group;
     }

     item = m_cfg[i];
     item.Available = (item.Group != 0) ? true : false;
    } 
   }
   this.Close();
  }
  #endregion
  #region Menu Stuff
  private void build_menu(MenuStrip menu)
  {
   menu.SuspendLayout();
   menu_toolStripMenuItem_selection = new ToolStripMenuItem();
   menu_toolStripMenuItem_help = new ToolStripMenuItem();

   menu.Items.AddRange(new ToolStripItem[] {
    menu_toolStripMenuItem_selection,
    menu_toolStripMenuItem_help});
   menu_toolStripMenuItem_selection.Text = "Selection";

   menu_toolStripMenuItem_check = new ToolStripMenuItem();
   menu_toolStripMenuItem_uncheck = new ToolStripMenuItem();
   menu_toolStripMenuItem_invert = new ToolStripMenuItem();

   menu_toolStripMenuItem_selection.DropDownItems.AddRange(new ToolStripItem[] {
    menu_toolStripMenuItem_check,
    menu_toolStripMenuItem_uncheck,
    menu_toolStripMenuItem_invert});
   menu_toolStripMenuItem_check.Text = "Check";
   menu_toolStripMenuItem_uncheck.Text = "Uncheck";
   menu_toolStripMenuItem_invert.Text = "Invert Selection";
   menu_toolStripMenuItem_invert.Click += new System.EventHandler(this.menu_toolStripMenuItem_invert_Click);
   ToolStripMenuItem item_menu;
   this.menu_toolStripMenuItem = new ToolStripMenuItem[0x0a];
   // The body advances i four more times, so each pass fills five slots. The pass starting at 0
   // fills 0-4 under Check, the loop step moves i from 4 to 5, and the second pass fills 5-9 under
   // Uncheck.
   for (int i = 0; i < this.menu_toolStripMenuItem.Length; i++)
   {
    if (i < 5)
     item_menu = menu_toolStripMenuItem_check;
    else item_menu = menu_toolStripMenuItem_uncheck;

    menu_toolStripMenuItem[i] = new ToolStripMenuItem();
    menu_toolStripMenuItem[i].Text = "All";
    menu_toolStripMenuItem[i].Click += new System.EventHandler(menu_toolStripMenuItem_Click);
    item_menu.DropDownItems.Add (menu_toolStripMenuItem[i]);
    i++;
    item_menu.DropDownItems.Add (new ToolStripSeparator());

    menu_toolStripMenuItem[i] = new ToolStripMenuItem();
    menu_toolStripMenuItem[i].Text = "Odd";
    menu_toolStripMenuItem[i].Click += new System.EventHandler(menu_toolStripMenuItem_Click);
    item_menu.DropDownItems.Add (menu_toolStripMenuItem[i]);
    i++;
    menu_toolStripMenuItem[i] = new ToolStripMenuItem();
    menu_toolStripMenuItem[i].Text = "Even";
    menu_toolStripMenuItem[i].Click += new System.EventHandler(menu_toolStripMenuItem_Click);
    item_menu.DropDownItems.Add (menu_toolStripMenuItem[i]);
    i++;

    item_menu.DropDownItems.Add (new ToolStripSeparator());

    menu_toolStripMenuItem[i] = new ToolStripMenuItem();
    menu_toolStripMenuItem[i].Text = "First Half";
    menu_toolStripMenuItem[i].Click += new System.EventHandler(menu_toolStripMenuItem_Click);
    item_menu.DropDownItems.Add (menu_toolStripMenuItem[i]);
    i++;
    menu_toolStripMenuItem[i] = new ToolStripMenuItem();
    menu_toolStripMenuItem[i].Text = "Second Half";
    menu_toolStripMenuItem[i].Click += new System.EventHandler(menu_toolStripMenuItem_Click);
    item_menu.DropDownItems.Add (menu_toolStripMenuItem[i]);
   }

   menu_toolStripMenuItem_help_f1 = new ToolStripMenuItem();
   menu_toolStripMenuItem_help_f1.Text = m_resource.get (CResource.STRING.MENU_HELP_F1);
   // Shares menu_toolStripMenuItem_Click with the selection items; that handler tells them apart
   // by comparing sender.
   menu_toolStripMenuItem_help_f1.Click += new System.EventHandler(menu_toolStripMenuItem_Click);
   menu_toolStripMenuItem_help_f1.Image = m_resource.get (CResource.ICON.HELP);

   string str = m_resource.get(CResource.STRING.TOOLTIP_MENU_HELP_F1);
   ToolStripMenuItem item = menu_toolStripMenuItem_help_f1;
   item.AutoToolTip = true;
   item.ToolTipText = str;

   menu_toolStripMenuItem_help.Text = m_resource.get (CResource.STRING.MENU_HELP);
   menu_toolStripMenuItem_help.DropDownItems.Add (menu_toolStripMenuItem_help_f1);

   menu.ResumeLayout(false);
   menu.PerformLayout();
  }
  #endregion
  #region Constructor
  private void Constructor()
  {
   Text = "Channel Selection";
   button1.Text = "OK";
   button1.Click += new System.EventHandler(this.button_Click);

   if(m_channelConfig != null)
   {
    m_cfg = m_channelConfig.cfg;           
    m_channelsGroup = 0;

    // Builds m_channelsGroup as the OR of the Group values of available channels that share a bit
    // with m_group. For example, m_group 0x1 with available groups 0x1 and 0x3 gives 0x3.
    for (int i = 0; i < m_cfg.Length; i++)
    {
     DB_DEV_Config item = m_cfg[i];
     if (item.Available)
     {
      int group = item.Group;
      if ((m_group & group) != 0) m_channelsGroup |= group;
     }            
    }
    // If no available channel matches, falls back to the caller's group.
    if (m_channelsGroup == 0) m_channelsGroup = m_group;
    if (m_channelConfig.mode == CDevChannel.MODE.ALIGN)
     Text = "Alignment Channel Selection";
    
    int ypos;
    int xpos;
    int channel, col_i, row_i;

    // Rounds up to a multiple of four: 6 channels give (6 + 3) / 4 * 4 = 8 boxes, and the last two
    // are disabled.
    m_checkBox = new System.Windows.Forms.CheckBox [(m_cfg.Length + 3) / 4 * 4];
    // Lays out four checkboxes per row, 23 px apart vertically and 44 px apart horizontally. A
    // channel count that is not a multiple of four gets disabled boxes to fill its last row.
    for(row_i = 0; row_i < (m_checkBox.Length / 4); row_i ++)
    {
     ypos = 30 + row_i * 23;
     for (col_i = 0; col_i < 4; col_i++)
     {
      channel = (row_i * 4) + col_i;
      xpos = 20 + col_i * 44;
      m_checkBox[channel] = new System.Windows.Forms.CheckBox();            
      m_checkBox[channel].AutoSize = true;
      m_checkBox[channel].Location = new System.Drawing.Point(xpos,ypos);
      m_checkBox[channel].Size = new System.Drawing.Size(38, 17);
      m_checkBox[channel].TabIndex = 1;
      m_checkBox[channel].Text = (channel + 1).ToString();
      m_checkBox[channel].Enabled = (channel < m_cfg.Length) ? true : false;
      if(m_checkBox[channel].Enabled)
      {
       DB_DEV_Config item = m_cfg[channel];
       // A box starts checked only if its channel is available and its Group shares a bit with
       // m_group.
       byte check = (item.Available && (item.Group & m_group) != 0) ? (byte)1 : (byte)0;
       m_checkBox[channel].Checked = (check != 0) ? true : false;
      }
      this.Controls.Add (m_checkBox[channel]);
     }
    }

    // Menus and help are set up only when a config was given; without one the form shows just the
    // button.
    build_menu (menuStrip1);
    helpProvider1.SetHelpKeyword(this, string.Concat(TOPIC.config_edition.ToString(),".htm","#channelizers"));
    helpProvider1.SetHelpNavigator(this, HelpNavigator.Topic);                  
    helpProvider1.SetShowHelp(this, true);
   }
  }
  #endregion
  #region Destructor
  private void Destructor()
  {
  }
  #endregion
  #region Menu handlers
  private void menu_toolStripMenuItem_invert_Click(object sender, EventArgs e)
  {
   int i;
   // Touches only the first m_cfg.Length boxes, so padding boxes stay unchecked.
   for (i = 0; i < m_cfg.Length; i++)
   {
    byte check = (byte)((!m_checkBox[i].Checked)?1:0);
    m_checkBox[i].Checked = (check != 0) ? true : false;
   }
  }
  private void menu_toolStripMenuItem_Click(object sender, EventArgs e)
  {
   if (sender == menu_toolStripMenuItem_help_f1)
    SendKeys.Send("{F1}");
   else
   {
    uint group = 0;
    int i, j;
    uint m_groupedByTwoMask = 0;
    // Sets the low m_cfg.Length / 2 bits. For 8 channels that is 0xF (boxes 1-4), and its
    // complement selects boxes 5-8; for 7 channels it is 0x7, so box 4 falls in the second half.
    for (i = 0; i < ((m_cfg.Length)/2); i++)
    {
     m_groupedByTwoMask |= (uint)(0x00000001 << i);
    }

    for (i = 0; i < this.menu_toolStripMenuItem.Length; i++)
    {
     if (sender != menu_toolStripMenuItem[i])
      continue;

     // i % 5 picks the option within either submenu (0 All, 1 Odd, 2 Even, 3 First Half, 4 Second
     // Half), and i < 5 below chooses checking over unchecking.
     switch (i % 5)
     {
     case 0:
      group = (uint)MASK_ALL;
      break;
     case 1:
      group = (uint)~MASK_EVEN;
      break;
     case 2:
      group = (uint)MASK_EVEN;
      break;
     case 3:
      group = m_groupedByTwoMask;
      break;
     case 4:
      group = ~m_groupedByTwoMask;
      break;
     }

     for (j = 0; j < m_cfg.Length; j++)
     {           
      // Bit j of the mask selects checkbox j, which is labelled j + 1; boxes whose bit is clear
      // keep their state.
      if (((1 << j) & group) == 0) continue;
      byte check = (i < 5) ? (byte)1 : (byte)0;
      m_checkBox[j].Checked = (check != 0) ? true : false;
     }
    }
   }
  }
  #endregion
  [HandleProcessCorruptedStateExceptions]
  protected override void Dispose(bool disposing)
  {
   // base.Dispose runs in finally, so the form is still disposed if freeing the components throws.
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
   }
   else
    base.Dispose(false);
  }
  static Output()
  {
   // -1431655766 is 0xAAAAAAAA, which sets bits 1, 3, 5 and so on, the boxes labelled 2, 4, 6. Its
   // complement, used for Odd, sets bits 0, 2, 4, the boxes labelled 1, 3, 5.
   MASK_EVEN = -1431655766;
   MASK_ALL = -1;
  }
 }
}
