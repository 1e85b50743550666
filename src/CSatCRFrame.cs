/*
 * Base for three-byte, send-only frames: the command in byte 0, the user band in the top five bits
 * of byte 1 and command-specific bits in the rest.
 */
using System.Linq;
using System.ComponentModel;

class CSatCRFrame : CFilter
{
	public static int MAX_USER_BANDS;
	protected static int T_OFFSET;

	[Description("Value stored on 5 bits (from 0 to 31)")]
	[Category("Properties")]
	public USER_BAND UB
	{
		get
		{
			return (USER_BAND)(this.m_frame.send[1] >> 3);
		}
		set
		{
			byte[] send;
			send = this.m_frame.send;
			// Keeps byte 1's low three bits, so setting the user band does not disturb frequency
			// or switch bits; UB_ALL is 0 and UB31 is 31.
			send[1] = (byte)((send[1] & 0x07) | (((int)value) << 3));
		}
	}

	protected CSatCRFrame(string name, byte cmd) : base(name, 3, 0)
	{
		this.m_flag = 0x00008000;
		this.m_frame.send[0] = cmd;
		this.m_frame.send[1] = 0;
		this.m_frame.send[2] = 0;
	}

	static CSatCRFrame()
	{
		T_OFFSET = 350;
		MAX_USER_BANDS = 32;
	}

	public enum USER_BAND
	{
		UB_ALL,
		UB1,
		UB2,
		UB3,
		UB4,
		UB5,
		UB6,
		UB7,
		UB8,
		UB9,
		UB10,
		UB11,
		UB12,
		UB13,
		UB14,
		UB15,
		UB16,
		UB17,
		UB18,
		UB19,
		UB20,
		UB21,
		UB22,
		UB23,
		UB24,
		UB25,
		UB26,
		UB27,
		UB28,
		UB29,
		UB30,
		UB31
	}
}
