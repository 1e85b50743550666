/*
 * Wraps a WinForms ContextMenuStrip built from an array of Item descriptors. Setting Items
 * rebuilds the strip, and the implicit conversion lets the wrapper be passed wherever a
 * ContextMenuStrip is expected.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

public class CContextMenu
{
	public class Item
	{
		public System.Drawing.Image Image;
		public string Text;
		public System.EventHandler Handler;

		public Item(System.Drawing.Image image, string text, System.EventHandler handler) {
			Image = image;
			Text = text;
			Handler = handler;
		}
	}

	private System.Windows.Forms.ContextMenuStrip m_context;

	public static implicit operator System.Windows.Forms.ContextMenuStrip(CContextMenu menu) {
		return menu.m_context;
	}

	public CContextMenu(Item[] items) {
		m_context = new System.Windows.Forms.ContextMenuStrip();
		Items = items;
	}

	public Item[] Items { set {
		// Each assignment replaces every existing entry, and a null array leaves the menu empty.
		m_context.Items.Clear();
		if(value != null) {
			for(int i = 0; i<value.Length; i++) {
				// An item with no handler is shown greyed out and gets no Click subscription.
				bool enabled = value[i].Handler != null;
				ToolStripMenuItem item = new ToolStripMenuItem() {
					Text = value[i].Text,
					Enabled = enabled,
					Image = value[i].Image,
				};
				if(enabled) {
					item.Click += value[i].Handler;
				}
				m_context.Items.Add( item );
			}
		}
	}}
}
