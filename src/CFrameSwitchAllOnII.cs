/// <summary>
/// Command 0x70 with code 3 in byte 2; fromArray accepts only frames whose get_Tword is 3, and
/// ToString prefixes an extra label.
/// </summary>
class CFrameSwitchAllOnII : CUbFilterII
{
	public static CFrameSwitchAllOnII fromArray(byte[] data)
	{
		if(CUbFilterII.get_Tword(data) != 3)
		{
			return null;
		}
		CFrameSwitchAllOnII frame = new CFrameSwitchAllOnII(0);
		if(frame.probe(data, 1, 1))
		{
			return frame;
		}
		return null;
	}

	public CFrameSwitchAllOnII(int ub) : base(ub, "Switch ON All User Bands", 0x70, 4, 0)
	{
		this.m_frame.send[2] = 3;
	}

	public override string ToString()
	{
		return "[EN50607] " + base.ToString();
	}
}
