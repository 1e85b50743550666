/*
 * Base for proprietary enter-area commands: a 0x7F frame with the mode in byte 1 and a 24-bit
 * big-endian offset in bytes 2 to 4.
 */
using System.ComponentModel;

namespace UCIIP.Devices
{
	class CNvramEnter : CNvramFilter
	{
		protected CNvramEnter(string name, byte mode, int offset)
			: base(name, 0x7F, mode, 5, 0)
		{
			m_flag |= 0x01;
			m_frame.init = true;
			this.Offset = offset;
		}

		[Category("Properties")]
		public int Offset
		{
			get
			{
				byte[] d = this.m_frame.send;
				return (((d[2] << 8) | d[3]) << 8) | d[4];
			}

			set
			{
				this.m_frame.send[2] = (byte)(value >> 16);
				this.m_frame.send[3] = (byte)(value >> 8);
				this.m_frame.send[4] = (byte)(value);
			}
		}

		/// <summary>
		/// Reports the offset only for modes 5 and 2; other modes return false and leave *offset
		/// untouched.
		/// </summary>
		unsafe public override bool getOffset(int* offset)
		{
			byte sub = this.m_frame.send[1];

			switch (sub)
			{
				case 5:
				case 2:
					*offset = this.Offset;
					return true;
			}

			return false;
		}
	}
}
