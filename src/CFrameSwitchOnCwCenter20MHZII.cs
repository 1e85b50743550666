/// <summary>
/// Command 0x70 with code 2 in byte 2; fromArray accepts a frame only when get_Tword returns 2 and
/// probe passes.
/// </summary>
class CFrameSwitchOnCwCenter20MHZII : CUbFilterII
{
	public static CFrameSwitchOnCwCenter20MHZII fromArray(byte[] data)
	{
		if(CUbFilterII.get_Tword(data) != 2)
		{
			return null;
		}
		CFrameSwitchOnCwCenter20MHZII frame = new CFrameSwitchOnCwCenter20MHZII(0);
		if(frame.probe(data, 1, 1))
		{
			return frame;
		}
		return null;
	}

	public CFrameSwitchOnCwCenter20MHZII(int ub) : base(ub, "CW tone a the center + 20MHz", 0x70, 4, 0)
	{
		this.m_frame.send[2] = 2;
	}
}
