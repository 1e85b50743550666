/*
 * Burst form of the LZ write. It inherits mode 5 and Support, adds flag 0x10 and a trailing 0xAA
 * send byte, and names itself with NAME plus " Burst".
 */
using System;
using UCIIP.Devices;
using UCIIP.Filters.V2.Proprietary.EnterProgramAreaWoLz;

namespace UCIIP.Filters.V2.Proprietary.EnterProgramAreaWoLzBurst
{
	internal class CNvramEnterProgWoLzBurst : CNvramEnterProgWoLz
	{
		public static new CNvramEnterProgWoLzBurst fromArray(byte[] data)
		{
			var frame = new CNvramEnterProgWoLzBurst(0);

			if (!frame.probe(data, 2, 1))
				return null;

			// Besides passing the probe, the send buffer must still end in 0xAA.
			byte[] r = frame.m_frame.send;
			if (r[r.Length - 1] != 0xAA)
				return null;

			return frame;
		}

		public CNvramEnterProgWoLzBurst(int offset)
			: base(offset)
		{
			Array.Resize(ref this.m_frame.send, this.m_frame.send.Length + 1);

			this.m_flag |= 0x10;

			byte[] send = this.m_frame.send;
			send[send.Length - 1] = (byte)0xAA;
		}

		public override string ToString()
		{
			return NAME + " Burst";
		}
	}
}
