/*
 * Burst variant of the mode 2 program write. It sets flag 0x10 and grows the send buffer by one
 * trailing byte set to 0xAA, after the base constructor has written the mode and offset.
 */
using System;

using UCIIP.Devices;

namespace UCIIP.Filters.V2.Proprietary.EnterProgramAreaWoBurst
{
	internal class CNvramEnterProgWoBurst : CNvramEnter
	{
		public static new CNvramEnterProgWoBurst fromArray(byte[] data)
		{
			var frame = new CNvramEnterProgWoBurst(0);
			return frame.probe(data, 2, 0x11) ? frame : null;
		}

		public CNvramEnterProgWoBurst(int offset)
			: base("Enter Program Area (Write Burst)", 2, offset)
		{
			Support[OS.OS_89] = 9;
			Support[OS.OS_89_128K] = 0x170000;
			Support[OS.OS_89_USB] = 2;
			
			m_flag |= 0x10;

			Array.Resize(ref this.m_frame.send, this.m_frame.send.Length + 1);
			this.m_frame.send[this.m_frame.send.Length - 1] = (byte)0xAA;
		}
	}
}
