/*
 * Builds the channel-change command, with an 11-bit tuning word in send bytes 1-2 and position,
 * polarization and band bits in byte 3. Transponder converts between a Ku-band frequency and that
 * word using the LO held in m_lo.
 */
using System.ComponentModel;

using UCIIP.Devices;
using UCIIP.Filters.V2.Misc;

namespace UCIIP.Filters.V2.Symbolic.ChannelChangeII
{
	class CFrameChannelChangeII : CUbFilterII
	{
		public static new CFrameChannelChangeII fromArray(byte[] data)
		{
			var frame = new CFrameChannelChangeII(0);

			if (frame.probe(data, 1, 1))
				return frame;

			return null;
		}

		public CFrameChannelChangeII(int ub)
			: base(ub, "Channel Change", 112, 4, 0)
		{
			m_band = CBand.Ku();
			m_lo = new LO(9750, 10600);

			this.Transponder = m_band.get_Frequency(BAND.LOW);
		}

		[Category("Properties")]
		public LO Lo
		{
			get { return this.m_lo; }
			// Changing Lo leaves the frame bytes alone, so Transponder then reads back against the
			// new LO.
			set { m_lo = value; }
		}

		[Category("Properties")]
		public POSITION Position
		{
			get
			{
				switch (this.m_frame.send[3] & 0x0C)
				{
					case 0x00: return POSITION.A;
					case 0x04: return POSITION.B;
					case 0x08: return POSITION.C;
					case 0x0C: return POSITION.D;
				}

				return POSITION.A;
			}

			set
			{
				this.m_frame.send[3] = (byte)((this.m_frame.send[3] & 0xF3) | (byte)value);
			}
		}

		[Category("Properties")]
		public POLARIZATION Polarization
		{
			get
			{
				POLARIZATION pol = (POLARIZATION)(byte)(this.m_frame.send[3] & 0x02);

				return pol;
			}

			set
			{
				int v = this.m_frame.send[3] & ~0x02;

				if (value == POLARIZATION.HORIZONTAL)
					v |= 0x02;

				this.m_frame.send[3] = (byte)v;
			}
		}

		[Category("Properties")]
		public int Transponder
		{
			get
			{
				int b = this.m_frame.send[3];
				BAND band = (BAND)(byte)(b & 0x01);

				int freq = ((this.m_frame.send[1] & 0x07) << 8) | this.m_frame.send[2];

				// Words below 213 were folded by the setter: for example, 2100 is stored as 62 and
				// read back as 62 + 2038 = 2100.
				if (freq < 213)
					freq += (2048 - 10);

				freq += this.m_lo[band] + 100;

				return freq;
			}

			set
			{
				// Example with an LO of 9750: 11000 - 9750 - 100 = 1150, stored as 0x47E across
				// bytes 1 and 2.
				int freq = value - this.m_lo[this.m_band[value]] - 100;

				if (freq >= 2048)
					freq -= (2048 - 10);

				freq &= 0x07FF;

				int b = this.m_frame.send[3];
				// The band bit comes from the frequency's band, the same band that picked the LO
				// above.
				if (this.m_band[value] == BAND.HIGH)
					b |= 0x01;
				else
					b &= ~0x01;

				this.m_frame.send[1] = (byte)((this.m_frame.send[1] & 0xF8) | (freq >> 8));
				this.m_frame.send[2] = (byte)(freq);
				this.m_frame.send[3] = (byte)b;
			}
		}

		private CBand m_band;
		private LO m_lo;
	}
}
