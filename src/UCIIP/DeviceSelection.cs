using System;
using System.Drawing;
using System.Windows.Forms;

namespace UCIIP
{
	/// <summary>
	/// Task > Create: lists the devices of the catalogue with their picture and item, and returns
	/// the one chosen.
	/// </summary>
	public class DeviceSelection : Form
	{
		private ListView list;
		private Button ok;
		private Button cancel;
		private CDevice[] m_devices;

		public DeviceSelection(CDevice[] devices)
		{
			m_devices = devices;
			list = new ListView { Dock = DockStyle.Fill, View = View.LargeIcon, MultiSelect = false, HideSelection = false };
			var images = new ImageList { ImageSize = new Size(64, 64), ColorDepth = ColorDepth.Depth32Bit };
			list.LargeImageList = images;
			for (int i = 0; i < devices.Length; i++)
			{
				// Only devices with an image add one, so the image index is the last added. -1
				// shows no picture.
				if (devices[i].Image != null)
					images.Images.Add(devices[i].Image);
				list.Items.Add(new ListViewItem(devices[i].ToString(), devices[i].Image != null ? images.Images.Count - 1 : -1) { Tag = devices[i] });
			}
			// The first device is preselected so that OK returns a device straight away.
			if (list.Items.Count > 0)
				list.Items[0].Selected = true;
			// A double-click in empty space, with nothing selected, leaves the dialog open.
			list.DoubleClick += (s, e) => { if (Selected != null) { DialogResult = DialogResult.OK; Close(); } };

			ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
			cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
			// In a right-to-left flow the first control added sits rightmost, so Cancel ends up to
			// the right of OK.
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);
			Controls.Add(list);
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;
			Text = "Select the device";
			ClientSize = new Size(420, 300);
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
		}

		public CDevice Selected
		{
			// This is null when nothing is selected, including when Cancel closes the dialog.
			get { return list.SelectedItems.Count == 1 ? (CDevice)list.SelectedItems[0].Tag : null; }
		}
	}
}
