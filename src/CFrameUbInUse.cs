/// <summary>
/// Query using command 0x7C; fromArray returns null unless probe accepts the bytes.
/// </summary>
class CFrameUbInUse : CUnicableQuery
{
	public static CFrameUbInUse fromArray(byte[] data)
	{
		CFrameUbInUse frame = new CFrameUbInUse();
		if(frame.probe(data, 1, 1))
		{
			return frame;
		}
		return null;
	}

	public CFrameUbInUse() : base("User Band in use", 0x7C)
	{
	}
}
