/*
 * Builds and edits the Configure frame, command 0x41, by packing a user band, two 11-bit
 * frequencies, a polarization/band switch code, AGC and bandwidth into send bytes m_offset+1 to
 * m_offset+6. The protected constructor lets the long variant shift that layout. Every setter
 * clamps its input, rewrites only its own bits and calls setCrc.
 */
using System.ComponentModel;

namespace UCIIP.Devices
{
	public class CFrameDlnbConfig : CDlnbFrame
	{
		/// <summary>
		/// Frequencies are stored as value minus 300 in 11 bits, so the usable range is 300 to 2347
		/// (300 + 0x7FF).
		/// </summary>
		private static int FREQ_OFFSET = 300;

		private int m_offset;

		public CFrameDlnbConfig()
			: base("Configure", 0x41, 8)
		{
			this.m_offset = 0;
			this.setCrc();
		}

		protected CFrameDlnbConfig(int offset, int size)
			: base("Configure", 0x41, size)
		{
			this.m_offset = offset;
			this.setCrc();
		}

		public static new CFrameDlnbConfig fromArray(byte[] data)
		{
			CFrameDlnbConfig frame = new CFrameDlnbConfig();

			if (frame.probe(data, 1, 5))
				return frame;

			// Falls back to the long layout; null comes back only when neither probe accepts the
			// data.
			return CFrameDlnbConfigLong.fromArray(data);
		}

		[Category("Properties")]
		public int UB
		{
			get
			{
				int ret = this.m_frame.send[this.m_offset + 1];

				ret >>= 3;

				return ret;
			}

			set
			{
				if (value < 0)
					value = 0;
				else
					if (value > 0x1F)
					value = 0x1F;

				// Keeps bits 0-2, which hold the InputFreq high bits, and puts the 5-bit UB in
				// bits 3-7.
				this.m_frame.send[this.m_offset + 1] = (byte)((this.m_frame.send[this.m_offset + 1] & 0x07) | (value << 3));

				this.setCrc();
			}
		}

		[Category("Properties")]
		public int InputFreq
		{
			get
			{
				byte[] d = this.m_frame.send;
				int i = this.m_offset;

				// Example: low bits 3 in byte 1 and 0x8E in byte 2 give 0x38E = 910, plus 300 =
				// 1210.
				return (((int)(d[i + 1] & 0x7) << 8) | (byte)d[i + 2]) + FREQ_OFFSET;
			}

			set
			{
				if (value < FREQ_OFFSET)
					value = FREQ_OFFSET;
				else
					if (value > 0x7FF + FREQ_OFFSET)
					value = 0x7FF + FREQ_OFFSET;

				value -= FREQ_OFFSET;

				this.m_frame.send[this.m_offset + 1] = (byte)((this.m_frame.send[this.m_offset + 1] & 0xF8) | ((value & 0x0700) >> 8));

				this.m_frame.send[this.m_offset + 2] = (byte)(value & 0x00FF);

				this.setCrc();
			}
		}

		[Category("Properties")]
		public POLARIZATION Polarization
		{
			get
			{
				POLARIZATION pol = POLARIZATION.VERTICAL;

				// Switch codes 0 and 3 read as vertical and codes 1 and 2 as horizontal, matching
				// what setSwitch writes.
				switch (this.m_frame.send[this.m_offset + 3] & 0x03)
				{
					case 0x00: pol = POLARIZATION.VERTICAL; break;
					case 0x01: pol = POLARIZATION.HORIZONTAL; break;
					case 0x02: pol = POLARIZATION.HORIZONTAL; break;
					case 0x03: pol = POLARIZATION.VERTICAL; break;
				}

				return pol;
			}

			set
			{
				// Passes the current Band, and the Band setter passes the current Polarization, so
				// changing one keeps the other.
				this.setSwitch(value, this.Band);
			}
		}

		[Category("Properties")]
		public BAND Band
		{
			get
			{
				// Band is the inverse of bit 1: codes 2 and 3 give 0, and codes 0 and 1 give 1.
				BAND band = (BAND)(byte)((~(this.m_frame.send[this.m_offset + 3] >> 1)) & 0x01);

				return band;
			}

			set
			{
				this.setSwitch(this.Polarization, value);
			}
		}

		[Category("Properties")]
		public int AGC
		{
			get
			{
				return (this.m_frame.send[this.m_offset + 4] >> 3);
			}

			set
			{
				if (value < 0)
					value = 0;
				else
					if (value > 0x1F)
					value = 0x1F;

				this.m_frame.send[this.m_offset + 4] = (byte)((this.m_frame.send[this.m_offset + 4] & 0x07) | (value << 3));

				this.setCrc();
			}
		}

		[Category("Properties")]
		public int OutputFreq
		{
			get
			{
				byte[] d = this.m_frame.send;
				int i = this.m_offset;

				return (((int)(d[i + 4] & 0x7) << 8) | (byte)d[i + 5]) + FREQ_OFFSET;
			}

			set
			{
				if (value < FREQ_OFFSET)
					value = FREQ_OFFSET;
				else
					if (value > 0x7FF + FREQ_OFFSET)
					value = 0x7FF + FREQ_OFFSET;

				value -= FREQ_OFFSET;

				this.m_frame.send[this.m_offset + 4] = (byte)((this.m_frame.send[this.m_offset + 4] & 0xF8) | ((value & 0x0700) >> 8));

				this.m_frame.send[this.m_offset + 5] = (byte)(value & 0x00FF);

				this.setCrc();
			}
		}

		[Category("Properties")]
		public int Bandwidth
		{
			get
			{
				return (this.m_frame.send[this.m_offset + 6] & 0x7F);
			}

			set
			{
				if (value < 0)
					value = 0;
				else
					if (value > 0x7F)
					value = 0x7F;

				this.m_frame.send[this.m_offset + 6] = (byte)((this.m_frame.send[this.m_offset + 6] & 0x80) | value);

				this.setCrc();
			}
		}

		private void setSwitch(POLARIZATION polarization, BAND band)
		{
			// Clears the two switch bits, then writes 3 or 0 for vertical (LOW or any other band)
			// and 2 or 1 for horizontal. Any other polarization value leaves both bits at 0.
			this.m_frame.send[this.m_offset + 3] &= 0xFC;

			if ((byte)polarization == 0)
			{
				int sw = (byte)(((band == BAND.LOW) ? 3 : 0));
				this.m_frame.send[this.m_offset + 3] |= (byte)(sw);
			}
			else
				if (polarization == POLARIZATION.HORIZONTAL)
			{
				int sw = (byte)(((band == BAND.LOW) ? 2 : 1));
				this.m_frame.send[this.m_offset + 3] |= (byte)(sw);
			}

			this.setCrc();
		}
	}
}
