/*
 * Shows a modal dialog where a DLNB is edited through a PropertyGrid and a protocol-level combo
 * box. setDLNB gives the grid a separate DLNB instance built from the caller's and maps its level
 * to a combo index; buttonOK_Click maps the index back to a level on that instance, and
 * ShowModalDialog copies the edited fields to the caller's object only when the dialog returns OK.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace UCIIP
{
	public class DLNBDlg : Form
	{
		protected DLNB m_dlnb;

		protected string[] m_items;

		private PropertyGrid propertyGrid;

		private Button buttonOK;

		private ComboBox levelComboBox;

		private Label label1;

		private Container components;

		public DLNBDlg()
		{
			// If InitializeComponent or filling the combo throws, the form is disposed and the
			// exception propagates.
			bool initialized = false;
			try
			{
				InitializeComponent();
				string[] items = new string[3];
				items[0] = "1.4";
				items[1] = "1.8";
				items[2] = "2.2";
				m_items = items;
				levelComboBox.Items.AddRange((object[])items);
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		public void setDLNB(DLNB dlnb)
		{
			DLNB dlnb2;
			dlnb2 = (new DLNB(dlnb));
			m_dlnb = dlnb2;
			propertyGrid.SelectedObject = dlnb2;
			
			ushort level = dlnb.level;
			
			// 514 selects item 2, 264 selects item 1, and any other value shows item 0.
			if (level == 514)
            {
				levelComboBox.SelectedIndex = 2;
			}
            else if (level == 264)
            {
				levelComboBox.SelectedIndex = 1;
			} 
			else
			{
				levelComboBox.SelectedIndex = 0;
			}
		}

		public static bool ShowModalDialog(DLNB dlnb)
		{
			using (DLNBDlg dlnbDlg = new DLNBDlg())
			{
				dlnbDlg.setDLNB(dlnb);
				if (dlnbDlg.ShowDialog() != DialogResult.OK)
				{
					return false;
				}
				// Runs after the OK click handler, so the level chosen there is included; only the
				// fields listed here are copied back.
				dlnb.level = dlnbDlg.m_dlnb.level;
				dlnb.pid = dlnbDlg.m_dlnb.pid;
				dlnb.sid = dlnbDlg.m_dlnb.sid;
				dlnb.hwid = dlnbDlg.m_dlnb.hwid;
				dlnb.oemid = dlnbDlg.m_dlnb.oemid;
				dlnb.ubid = dlnbDlg.m_dlnb.ubid;
				dlnb.genDLNFile = dlnbDlg.m_dlnb.genDLNFile;
				dlnb.genTSFile = dlnbDlg.m_dlnb.genTSFile;
			}
			return true;
		}

		private void DisposeComponents()
		{
			if (components != null)
			{
				components.Dispose();
			}
		}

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
			}
			else
			{
				base.Dispose(false);
			}
		}

		private void InitializeComponent()
		{
			propertyGrid = new PropertyGrid();
			buttonOK = new Button();
			levelComboBox = new ComboBox();
			label1 = new Label();
			SuspendLayout();
			propertyGrid.Font = new Font("Verdana", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			propertyGrid.HelpVisible = false;
			Point location = new Point(12, 39);
			propertyGrid.Location = location;
			propertyGrid.Name = "propertyGrid";
			propertyGrid.PropertySort = PropertySort.NoSort;
			Size size = new Size(330, 204);
			propertyGrid.Size = size;
			propertyGrid.TabIndex = 1;
			propertyGrid.ToolbarVisible = false;
			buttonOK.DialogResult = DialogResult.OK;
			Point location2 = new Point(140, 274);
			buttonOK.Location = location2;
			buttonOK.Name = "buttonOK";
			Size size2 = new Size(75, 23);
			buttonOK.Size = size2;
			buttonOK.TabIndex = 2;
			buttonOK.Text = "OK";
			buttonOK.UseVisualStyleBackColor = true;
			buttonOK.Click += new EventHandler(buttonOK_Click);
			levelComboBox.FormattingEnabled = true;
			Point location3 = new Point(106, 10);
			levelComboBox.Location = location3;
			levelComboBox.Name = "levelComboBox";
			Size size3 = new Size(171, 21);
			levelComboBox.Size = size3;
			levelComboBox.TabIndex = 3;
			label1.AutoSize = true;
			Point location4 = new Point(13, 12);
			label1.Location = location4;
			label1.Name = "label1";
			Size size4 = new Size(74, 13);
			label1.Size = size4;
			label1.TabIndex = 4;
			label1.Text = "Protocol level:";
			label1.TextAlign = ContentAlignment.MiddleLeft;
			Size size5 = new Size(354, 317);
			base.ClientSize = size5;
			base.Controls.Add(label1);
			base.Controls.Add(levelComboBox);
			base.Controls.Add(buttonOK);
			base.Controls.Add(propertyGrid);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "DLNBDlg";
			ShowIcon = false;
			Text = "DLNB";
			ResumeLayout(false);
			PerformLayout();
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			if (m_dlnb != null)
			{
				int selectedIndex = levelComboBox.SelectedIndex;
				// Index 0 gives 260, so a level other than 264 or 514 becomes 260 on OK; an index
				// of -1 leaves the level unchanged.
				switch (selectedIndex)
				{
					case 0:
						m_dlnb.level = 260;
						break;
					case 1:
						m_dlnb.level = 264;
						break;
					default:
						if (selectedIndex == 2)
						{
							m_dlnb.level = 514;
						}
						break;
				}
			}
		}
	}
}
