	/// <summary>
	/// Extracts data from loaded requests. Config rebuilds a data block from the write frames that
	/// follow a CNvramEnterPersoWo-type frame, reversing the chain that CDeviceWriter.Config
	/// builds, and Dlnb picks the first sub-request shaped as a complete CFrameDlnbCfgRequest
	/// sequence.
	/// </summary>
	public class CRequestParser
	{
		public static byte[] Config(CRequest req)
		{
			if (req == null || req.Type != CRequest.TYPE.LIST)
				return null;
			COMPRESSION compression = COMPRESSION.NONE;
			for (req = req.Next; req != null; req = req.Next)
			{
				CFilter payload = null;
				// payload is reset for each sub-request, so a CNvramConfirm counts only after an
				// enter frame in the same chain; the first such pair returns.
				for (CFilter filter = req.Filter; filter != null; filter = filter.Next)
				{
					if (filter.GetType() == typeof(CNvramEnterPersoWo))
					{
						compression = COMPRESSION.NONE;
						payload = filter.Next;
					}
					else if (filter.GetType() == typeof(CNvramEnterPersoWoRle) || filter.GetType() == typeof(CNvramEnterPersoWoRleBurst))
					{
						compression = COMPRESSION.RLE;
						payload = filter.Next;
					}
					if (payload != null && filter.GetType() == typeof(CNvramConfirm))
						return ReadPayload(payload, ((CNvramConfirm)filter).Length, compression);
				}
			}
			return null;
		}

		private static byte[] ReadPayload(CFilter payload, int size, COMPRESSION compression)
		{
			// size comes from the confirm frame, which for RLE chains is the encoded length, as
			// CDeviceWriter.Config writes it; decoding happens after trimming. Example: writes of
			// 16, 16 and 8 under a confirm of 40 fill exactly 40 bytes.
			byte[] db = new byte[size];
			int offset = 0;
			for (CFilter filter = payload; filter != null; filter = filter.Next)
			{
				if (filter.GetType() == typeof(CNvramWrite))
				{
					CNvramWrite write = (CNvramWrite)filter;
					// Data past the confirmed length rejects the whole payload.
					if (write.Length + offset > size)
						return null;
					offset = CByteArray.Copy(write.Data, db, offset) + offset;
				}
				else if (filter.GetType() == typeof(CNvramWriteBurst))
				{
					CNvramWriteBurst burst = (CNvramWriteBurst)filter;
					byte[] chunk = (byte[])burst.Data;
					if (chunk != null && chunk.Length + offset > size)
						return null;
					offset = CByteArray.Copy(burst.Data, db, offset) + offset;
				}
			}
			System.Array.Resize<byte>(ref db, offset);
			if (compression == COMPRESSION.RLE)
				db = CRle.decode(db);
			return db;
		}

		public static CRequest Dlnb(CRequest req)
		{
			if (req == null || req.Type != CRequest.TYPE.LIST)
				return null;
			for (req = req.Next; req != null; req = req.Next)
			{
				CFilter filter = req.Filter;
				if (filter.GetType() != typeof(CFrameDlnbCfgRequest))
					continue;
				filter = filter.Next;
				int packets = 0;
				while (filter != null && (filter.GetType() == typeof(CFrameDlnbConfig) || filter.GetType() == typeof(CFrameDlnbConfigLong)))
				{
					filter = filter.Next;
					++packets;
				}
				// Matches only when the commit is the last frame and the number of config frames
				// equals the request's Packets; for example, Packets 3 needs exactly three config
				// frames.
				if (filter != null && filter.Next == null && filter.GetType() == typeof(CFrameDlnbCommit) && ((CFrameDlnbCfgRequest)req.Filter).Packets == packets)
					return req;
			}
			return null;
		}
	}
