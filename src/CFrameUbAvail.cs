/// <summary>
/// Query with command 0x7A and a five-byte answer; fromArray returns null unless probe accepts.
/// </summary>
class CFrameUbAvail : CUnicableQuery
{
	public static CFrameUbAvail fromArray(byte[] data)
	{
		CFrameUbAvail frame = new CFrameUbAvail();
		if(frame.probe(data, 1, 1))
		{
			return frame;
		}
		return null;
	}

	public CFrameUbAvail() : base("User Band Available", 0x7A)
	{
	}
}
