/// <summary>
/// Base for frames that put the command in byte 0 and expect replies starting with 0x74.
/// </summary>
public class CUnicableII : CFilter
{
	protected static int T_OFFSET;
	protected static int MULTI_CHOICE_OFFSET;
	public static int USERBAND;

	protected CUnicableII(string name, byte cmd, int sendMax, int rcvMax) : base(name, sendMax, rcvMax)
	{
		this.m_flag = 0x00000200;
		this.m_frame.send[0] = cmd;
	}

	protected override int check_answer(byte[] answer)
	{
		int res = base.check_answer(answer);
		if(res != 0)
		{
			return res;
		}
		// An empty answer that the base accepts passes here too; any other answer must start with
		// 0x74.
		if(answer.Length != 0 && answer[0] != 0x74)
		{
			return -1;
		}
		return 0;
	}

	static CUnicableII()
	{
		USERBAND = 32;
		MULTI_CHOICE_OFFSET = 300;
		T_OFFSET = 100;
	}
}
