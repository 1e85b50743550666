/// <summary>
/// Power-off command 0x70 with a zero tuning word; fromArray rejects any frame whose get_Tword is
/// not 0.
/// </summary>
class CFramePowerOffII : CUbFilterII
{
	public static CFramePowerOffII fromArray(byte[] data)
	{
		if(CUbFilterII.get_Tword(data) != 0)
		{
			return null;
		}
		CFramePowerOffII frame = new CFramePowerOffII(0);
		if(frame.probe(data, 1, 1))
		{
			return frame;
		}
		return null;
	}

	public CFramePowerOffII(int ub) : base(ub, "Power OFF", 0x70, 4, 0)
	{
		this.m_frame.send[2] = 0;
	}
}
