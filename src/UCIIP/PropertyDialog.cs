using System;
using System.Drawing;
using System.Windows.Forms;

namespace UCIIP
{
	/// <summary>
	/// Edits the properties of an object (local oscillator frequencies, input ports assignment);
	/// OK keeps the changes.
	/// </summary>
	public class PropertyDialog : Form
	{
		public PropertyDialog(string title, object edited)
		{
			// NoSort lists properties in the order the object's type gives them, not
			// alphabetically or by category.
			var grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = edited, ToolbarVisible = false, HelpVisible = false, PropertySort = PropertySort.NoSort };
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
			// Cancel is added first, so the right-to-left flow puts it rightmost.
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);
			Controls.Add(grid);
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;
			Text = title;
			ClientSize = new Size(360, 320);
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
		}
	}
}
