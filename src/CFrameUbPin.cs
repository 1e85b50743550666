/// <summary>
/// Query using command 0x7B; fromArray returns null unless probe accepts.
/// </summary>
class CFrameUbPin : CUnicableQuery
{
	public static CFrameUbPin fromArray(byte[] data)
	{
		CFrameUbPin frame = new CFrameUbPin();
		if(frame.probe(data, 1, 1))
		{
			return frame;
		}
		return null;
	}

	public CFrameUbPin() : base("User Band pin protected", 0x7B)
	{
	}
}
