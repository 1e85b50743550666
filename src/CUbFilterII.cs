/*
 * Base for user-band commands built on CUnicableII. The top five bits of byte 1 hold the user-band
 * index 0 to 31, and its low three bits together with byte 2 form an 11-bit word that fromArray
 * methods match through get_Tword.
 */
using System.Linq;
using System.ComponentModel;

class CUbFilterII : CUnicableII
{
	protected CUbFilterII(int ubIdx, string name, byte cmd, int sendMax, int rcvMax) : base(name, cmd, sendMax, rcvMax)
	{
		this.Support[OS.OS_WINDOWS] = 0x0201010CU;
		this.Support[OS.OS_LINUX] = 0x00000007U;
		this.Support[OS.OS_MAC] = 0x000A0000U;
		this.Support[OS.OS_WINDOWS_PDA] = 0x00000001U;
		this.UB = (UserBand)ubIdx;
	}

	/// <summary>
	/// Returns -1 for null or for arrays under four bytes; 0x0A and 0x05 in bytes 1 and 2 give (2
	/// &lt;&lt; 8) | 5 = 517.
	/// </summary>
	protected static int get_Tword(byte[] data)
	{
		if(data != null && data.Length >= 4)
		{
			return (data[1] & 0x07) << 8 | data[2];
		}
		return -1;
	}

	protected override int check_answer(byte[] answer)
	{
		int res = base.check_answer(answer);
		if(res != 0)
		{
			return res;
		}
		return 0;
	}

	[Description("Value stored on 5 bits (from 0 to 31)")]
	[Category("Properties")]
	public UserBand UB
	{
		get
		{
			return (UserBand)(this.m_frame.send[1] >> 3);
		}
		set
		{
			byte[] send;
			send = this.m_frame.send;
			send[1] = (byte)((send[1] & 0x07) | (((int)value) << 3));
		}
	}

	public override string ToString()
	{
		return "[EN50607] " + base.ToString() + " (" + this.UB.ToString() + ")";
	}

	public enum UserBand
	{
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
		UB31,
		UB32
	}
}
