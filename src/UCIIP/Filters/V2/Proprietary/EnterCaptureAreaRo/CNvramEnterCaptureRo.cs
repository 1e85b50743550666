/*
 * Builds the enter-capture-area read command, sub-command 7 in a 3-byte frame. Send byte 2 has bit
 * 7 set and carries a 3-bit compression mask.
 */
using System.ComponentModel;

using UCIIP.Devices;

namespace UCIIP.Filters.V2.Proprietary.EnterCaptureAreaRo
{
	internal class CNvramEnterCaptureRo : CNvramFilter
	{
		public CNvramEnterCaptureRo(byte comprMask)
			: base("Enter Capture Area (Read LZ)", 0x7F, 7, 3, 1)
		{
			m_flag = 0x400;
			m_frame.init = true;
			m_frame.send[2] = (byte)((comprMask & 0x07) | 0x80);
		}

		public CNvramEnterCaptureRo()
			: base("Enter Capture Area (Read)", 0x7F, 7, 3, 0)
		{
			m_flag = 0x400;
			m_frame.init = true;
			m_frame.send[2] = (byte)0x80;
		}

		[Category("Properties")]
		public byte Compression
		{
			get { return (byte)(this.m_frame.send[2] & 0x07); }
			set
			{
				uint v = (uint)(value & 0x07);
				this.m_frame.send[2] = (byte)((byte)v | 0x80);
				// A nonzero compression expects one answer byte; zero expects none.
				if ((byte)v != 0)
					this.m_frame.receive = 1;
				else
					this.m_frame.receive = 0;
			}
		}
	}
}
