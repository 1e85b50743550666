/// <summary>
/// Base for frames starting with 0xE0 and 0x00, with the command in byte 2, no expected reply and
/// flag 0x100.
/// </summary>
class CUnicableI : CFilter
{
	public static int USERBAND;
	protected static int T_OFFSET;
	protected static int PIN_INCREMENT;

	protected CUnicableI(string name, byte cmd, int sendMax) : base(name, sendMax, 0)
	{
		this.m_flag = 0x00000100;
		this.m_frame.send[0] = 0xE0;
		this.m_frame.send[1] = 0x00;
		this.m_frame.send[2] = cmd;
	}

	static CUnicableI()
	{
		PIN_INCREMENT = 2;
		T_OFFSET = 350;
		USERBAND = 8;
	}
}
