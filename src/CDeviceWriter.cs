	/// <summary>
	/// Builds a CRequest whose filter chain writes db: a mode frame, then CNvramWrite frames each
	/// built with a chunk argument of 16, then a CNvramConfirm carrying the length written. RLE and
	/// CWAES both encode with CRle and use CNvramEnterPersoWoRle, but fall back to the raw bytes
	/// and CNvramEnterPersoWo when encoding returns null; any other COMPRESSION value returns null.
	/// </summary>
	public class CDeviceWriter
	{
		public static CRequest Config(COMPRESSION compression, byte[] db)
		{
			int offset = 0;
			byte[] data = null;
			CFilter next = null;
			switch (compression)
			{
				case COMPRESSION.NONE:
					next = new CNvramEnterPersoWo(0);
					data = db;
					break;
				case COMPRESSION.CWAES:
				case COMPRESSION.RLE:
					data = CRle.encode(db);
					if (data == null)
					{
						data = db;
						next = new CNvramEnterPersoWo(0);
						break;
					}
					else
					{
						next = new CNvramEnterPersoWoRle(0);
						break;
					}
			}
			if (next != null && data != null)
			{
				CRequest cRequest = new CRequest(next);
				// Empty data links the mode frame straight to a confirm of 0.
				if (0 != data.Length)
				{
					CNvramWrite cNvramWrite;
					do
					{
						cNvramWrite = new CNvramWrite(data, offset, 16);
						next.Next = cNvramWrite;
						offset += cNvramWrite.Length;
						next = cNvramWrite;
					}
					while (offset != data.Length);
				}
				next.Next = new CNvramConfirm(data.Length);
				return cRequest;
			}
			else
				return null;
		}
	}
