/*
 * Builds the 5-byte commit frame, command 0x42, marked as terminating, and exposes send bytes 1 to
 * 3 as ID, CRC and Version. fromArray returns a probed frame or null.
 */
using System;
using System.ComponentModel;

namespace UCIIP.Devices
{
	public class CFrameDlnbCommit : CDlnbFrame
	{
		public static new CFrameDlnbCommit fromArray(byte[] data)
		{
			var frame = new CFrameDlnbCommit();

			if (frame.probe(data, 1, 5))
				return frame;

			return null;
		}

		public CFrameDlnbCommit()
			: base("Commit", 0x42, 5)
		{
			this.m_frame.term = true;
			this.setCrc();
		}

		[DisplayName("STB ID")]
		[Category("Properties")]
		public byte ID
		{
			get { return this.m_frame.send[1]; }
			set { this.m_frame.send[1] = value; this.setCrc(); }
		}

		[Category("Properties")]
		public byte CRC
		{
			// This is an ordinary payload byte; writing it reruns setCrc like the other fields.
			get { return this.m_frame.send[2]; }
			set { this.m_frame.send[2] = value; this.setCrc(); }
		}

		[Category("Properties")]
		public byte Version
		{
			get { return this.m_frame.send[3]; }
			set { this.m_frame.send[3] = value; this.setCrc(); }
		}
	}
}
