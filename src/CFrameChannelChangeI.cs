/*
 * Builds and parses the channel-change command 0x5A on top of CUbFilterI. The frame carries a
 * tuning word derived from the intermediate frequency and the transponder's distance from its
 * band's oscillator, plus position and polarization bits, all in bytes 3 and 4 beside the user
 * band. Setting Lo, Frequency or Transponder reruns compute so those bytes stay current.
 */
using System.ComponentModel;

class CFrameChannelChangeI : CUbFilterI
{
	private CBand m_band;
	private LO m_lo;
	private int m_frequency;
	private int m_transponder;

	public static CFrameChannelChangeI fromArray(byte[] data)
	{
		CFrameChannelChangeI frame = new CFrameChannelChangeI(0);
		if(!frame.probe(data))
		{
			return null;
		}
		if(frame.probe(data, 1, 1))
		{
			return frame;
		}
		return null;
	}

	/// <summary>
	/// Defaults to the low-band start frequency as transponder, with Frequency set to its distance
	/// from that band's oscillator.
	/// </summary>
	public CFrameChannelChangeI(int ub) : base(ub, "Channel Change", 0x5A, 5)
	{
		this.m_band = CBand.Ku();
		this.m_lo = new LO(9750, 10600);
		int frequency = this.m_band.get_Frequency(BAND.LOW);
		this.m_transponder = frequency;
		this.m_frequency = frequency - this.m_lo[this.m_band[frequency]];
		this.compute();
	}

	[Category("Properties")]
	public LO Lo
	{
		get
		{
			return this.m_lo;
		}
		set
		{
			this.m_lo = value;
			this.compute();
		}
	}

	[Category("Properties")]
	public POSITION Position
	{
		get
		{
			POSITION content = (POSITION)((this.m_frame.send[3] & 0x10) >> 2);
			return content;
		}
		set
		{
			int index;
			byte[] send;
			index = this.m_frame.send[3] & 0xEF;
			if(value == POSITION.B || value == POSITION.D)
			{
				index |= 0x10;
			}
			send = this.m_frame.send;
			send[3] = (byte)index;
		}
	}

	[Category("Properties")]
	public POLARIZATION Polarization
	{
		get
		{
			POLARIZATION content = (POLARIZATION)((this.m_frame.send[3] & 0x08) >> 2);
			return content;
		}
		set
		{
			int index;
			byte[] send;
			index = this.m_frame.send[3] & 0xF7;
			if(value == POLARIZATION.HORIZONTAL)
			{
				index |= 0x08;
			}
			send = this.m_frame.send;
			send[3] = (byte)index;
		}
	}

	[Category("Properties")]
	public int Frequency
	{
		get
		{
			return this.m_frequency;
		}
		set
		{
			this.m_frequency = value;
			this.compute();
		}
	}

	[Category("Properties")]
	public int Transponder
	{
		get
		{
			return this.m_transponder;
		}
		set
		{
			this.m_transponder = value;
			this.compute();
		}
	}

	/// <summary>
	/// Frequency 1210 with a 1000 offset gives 2210/4 - 350 = 202. The 0x3FF mask keeps 10 bits and
	/// the high band adds 0x400, so byte 3's low three bits get 4 and byte 4 gets 202. The offset
	/// is taken as an absolute value.
	/// </summary>
	private void compute()
	{
		int tWord;
		int offset;
		byte[] send;

		BAND band = this.m_band[this.m_transponder];
		offset = this.m_transponder - this.m_lo[band];
		if(offset < 0)
		{
			offset = -offset;
		}
		tWord = ((this.m_frequency + offset) / 4 - 350) & 0x3FF;
		if(band == BAND.HIGH)
		{
			tWord |= 0x0400;
		}
		send = this.m_frame.send;
		send[3] = (byte)((send[3] & 0xF8) | (tWord >> 8));
		this.m_frame.send[4] = (byte)tWord;
	}
}
