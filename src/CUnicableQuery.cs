/*
 * Sends a one-byte query and reads a five-byte answer whose bytes 1 to 4 form a 32-bit mask,
 * exposed raw as Mask and as text by Hex.
 */
using System.ComponentModel;

class CUnicableQuery : CUnicableII
{
	protected uint m_mask;

	protected CUnicableQuery(string name, byte cmd) : base(name, cmd, 1, 5)
	{
		this.Support[OS.OS_WINDOWS] = 0x0201010CU;
		this.Support[OS.OS_LINUX] = 0x00000007U;
		this.Support[OS.OS_MAC] = 0x000A0000U;
		this.Support[OS.OS_WINDOWS_PDA] = 0x00000001U;
	}

	protected override int check_answer(byte[] answer)
	{
		this.m_mask = 0U;
		int res = base.check_answer(answer);
		if(res == 0)
		{
			// Big-endian: answer bytes 0x00 0x00 0x01 0x80 give 0x00000180, which Hex shows as
			// "0x00000180"; the mask stays 0 on failure.
			this.m_mask = (((uint)(answer[1] << 8 | answer[2])) << 8 | answer[3]) << 8 | answer[4];
		}
		return res;
	}

	[Browsable(false)]
	public uint Mask
	{
		get
		{
			return this.m_mask;
		}
	}

	[Category("Response"), DisplayName("Mask")]
	public string Hex
	{
		get
		{
			uint mask = this.m_mask;
			return "0x" + mask.ToString("X8");
		}
	}

	public override string ToString()
	{
		return "[EN50607] " + base.ToString();
	}
}
