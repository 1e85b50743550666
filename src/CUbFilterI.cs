/*
 * Base for user-band commands built on CUnicableI. It sets per-OS support masks, keeps the
 * user-band index 0 to 7 in the top three bits of byte 3, and offers probe to recognise received
 * bytes.
 */
using System.Linq;
using System.ComponentModel;

class CUbFilterI : CUnicableI
{
	protected CUbFilterI(int ub, string name, byte cmd, int sendMax) : base(name, cmd, sendMax)
	{
		this.Support[OS.OS_WINDOWS] = 0x0201010CU;
		this.Support[OS.OS_LINUX] = 0x00000007U;
		this.Support[OS.OS_MAC] = 0x000A0000U;
		this.Support[OS.OS_WINDOWS_PDA] = 0x00000001U;
		this.UB = (UserBand)ub;
	}

	/// <summary>
	/// Needs at least five bytes, the same byte 0 and byte 2 as this frame's template, and byte 1
	/// equal to 0, 0x10 or 0x11.
	/// </summary>
	protected bool probe(byte[] data)
	{
		bool flag;

		if(data == null || data.Length < 5)
		{
			return false;
		}
		if(this.m_frame.send[0] != data[0])
		{
			return false;
		}
		if(this.m_frame.send[2] != data[2])
		{
			return false;
		}
		switch(data[1])
		{
		case 0:
		case 0x10:
		case 0x11:
			flag = true;
			break;
		default:
			flag = false;
			break;
		}
		return flag;
	}

	[Description("Value stored on 3 bits (from 0 to 7)")]
	[Category("Properties")]
	private UserBand UB
	{
		get
		{
			return (UserBand)(this.m_frame.send[3] >> 5);
		}
		set
		{
			byte[] send;
			send = this.m_frame.send;
			send[3] = (byte)((send[3] & 0x1F) | (((int)value) << 5));
		}
	}

	public override string ToString()
	{
		return "[EN50494] " + base.ToString() + " (" + this.UB.ToString() + ")";
	}

	enum UserBand
	{
		UB1,
		UB2,
		UB3,
		UB4,
		UB5,
		UB6,
		UB7,
		UB8
	}
}
