	public class CDeviceWriter
	{
		/// <summary>
		/// Builds a write request as an enter frame, then 16-byte write frames, then a confirm
		/// frame carrying the written length.
		/// </summary>
		public static CRequest Config(COMPRESSION compression, byte[] db)
		{
			int offset = 0;
			byte[] numArray = (byte[])null;
			CFilter next = (CFilter)null;
			switch (compression)
			{
				case COMPRESSION.NONE:
					next = (CFilter)new CNvramEnterPersoWo(0);
					numArray = db;
					break;
				case COMPRESSION.CWAES:
				case COMPRESSION.RLE:
					// If RLE encoding yields null, the raw data is written with the plain enter
					// frame instead.
					numArray = CRle.encode(db);
					if (numArray == null)
					{
						numArray = db;
						next = (CFilter)new CNvramEnterPersoWo(0);
						break;
					}
					else
					{
						next = (CFilter)new CNvramEnterPersoWoRle(0);
						break;
					}
			}
			if (next != null && numArray != null)
			{
				CRequest cRequest = new CRequest(next);
				if (0 != numArray.Length)
				{
					CNvramWrite cNvramWrite;
					do
					{
						// Each frame covers up to 16 bytes from offset. The loop ends on an exact
						// match, so each frame's Length must advance offset to exactly the array
						// length.
						cNvramWrite = new CNvramWrite(numArray, offset, 16);
						next.Next = (CFilter)cNvramWrite;
						int length = cNvramWrite.Length;
						offset = length + offset;
						next = (CFilter)cNvramWrite;
					}
					while (offset != numArray.Length);
				}
				// The confirm frame carries the length actually written, which is the encoded size
				// when RLE was used.
				next.Next = (CFilter)new CNvramConfirm(numArray.Length);
				return cRequest;
			}
			else
				return (CRequest)null;
		}
	}
