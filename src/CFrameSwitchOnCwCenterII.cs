/// <summary>
/// Command 0x70 with code 1 in byte 2; fromArray accepts a frame only when get_Tword returns 1 and
/// probe passes.
/// </summary>
class CFrameSwitchOnCwCenterII : CUbFilterII
{
	public static CFrameSwitchOnCwCenterII fromArray(byte[] data)
	{
		if(CUbFilterII.get_Tword(data) != 1)
		{
			return null;
		}
		CFrameSwitchOnCwCenterII frame = new CFrameSwitchOnCwCenterII(0);
		if(frame.probe(data, 1, 1))
		{
			return frame;
		}
		return null;
	}

	public CFrameSwitchOnCwCenterII(int ub) : base(ub, "CW tone a the center", 0x70, 4, 0)
	{
		this.m_frame.send[2] = 1;
	}
}
