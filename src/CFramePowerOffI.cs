/// <summary>
/// Power-off variant of command 0x5A; fromArray accepts frames whose byte 4 and low two bits of
/// byte 3 are zero.
/// </summary>
class CFramePowerOffI : CUbFilterI
{
	public static CFramePowerOffI fromArray(byte[] data)
	{
		CFramePowerOffI frame = new CFramePowerOffI(0);
		if(frame.probe(data))
		{
			if((data[3] & 0x03) == 0 && data[4] == 0)
			{
				if(frame.probe(data, 1, 1))
				{
					return frame;
				}
			}
		}
		return null;
	}

	public CFramePowerOffI(int ub) : base(ub, "Power OFF", 0x5A, 5)
	{
	}
}
