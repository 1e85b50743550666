/*
 * Three-byte channel-change frame, command 0xC1, whose properties pack an intermediate frequency
 * and a polarization bit around the user band in byte 1.
 */
using System.ComponentModel;

class CSatCRChannelChange : CSatCRFrame
{
	public CSatCRChannelChange() : base("SatCRChannelChange", 0xC1)
	{
		this.UB = USER_BAND.UB1;
	}

	[Category("Properties")]
	public uint InterFrequency
	{
		get
		{
			return (uint)(((((((this.m_frame.send[1] & 0x03) << 8) | this.m_frame.send[2])) * 2) + 300 + 0));
		}
		set
		{
			byte[] send;
			uint tWord;

			// Stores (value - 300) / 2 as a 10-bit word; 1400 gives 550 = 0x226, so byte 1's low
			// bits get 2 and byte 2 gets 0x26. Odd values round down.
			tWord = (uint)(value - 300 - 0) / 2;
			send = this.m_frame.send;
			send[1] = (byte)(send[1] & 0xFC);
			send = this.m_frame.send;
			send[1] = (byte)(send[1] | ((tWord >> 8) & 0x03));
			this.m_frame.send[2] = (byte)(tWord >> 0);
		}
	}

	[Category("Properties")]
	public POLARIZATION Polarization
	{
		get
		{
			POLARIZATION content = (POLARIZATION)((this.m_frame.send[1] & 0x04) >> 1);
			return content;
		}
		set
		{
			int index;
			byte[] send;
			index = this.m_frame.send[1] & 0xFB;
			if(value == POLARIZATION.HORIZONTAL)
			{
				index |= 0x04;
			}
			send = this.m_frame.send;
			send[1] = (byte)index;
		}
	}
}
