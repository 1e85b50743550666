/*
 * Builds the 5-byte config-request frame, command 0x40, and exposes send bytes 1 to 3 as ID,
 * Version and Packets. fromArray returns a fresh frame if probe accepts the data, and null
 * otherwise.
 */
using System;
using System.ComponentModel;

namespace UCIIP.Devices
{
	public class CFrameDlnbCfgRequest : CDlnbFrame
	{
		public static new CFrameDlnbCfgRequest fromArray(byte[] data)
		{
			var frame = new CFrameDlnbCfgRequest();

			if (frame.probe(data, 1, 5))
				return frame;

			return null;
		}

		public CFrameDlnbCfgRequest() : base("Config Request", 0x40, 5)
		{
			this.m_frame.init = true;
			this.setCrc();
		}

		[DisplayName("STB ID")]
		[Category("Properties")]
		public byte ID
		{
			get { return this.m_frame.send[1]; }
			// Each setter reruns setCrc so the checksum follows the edited byte.
			set { this.m_frame.send[1] = value; this.setCrc(); }
		}

		[Category("Properties")]
		public byte Version
		{
			get { return this.m_frame.send[2]; }
			set { this.m_frame.send[2] = value; this.setCrc(); }
		}

		[Category("Properties")]
		public byte Packets
		{
			get { return this.m_frame.send[3]; }
			set { this.m_frame.send[3] = value; this.setCrc(); }
		}
	}
}
