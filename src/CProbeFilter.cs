/*
 * Turns raw frame bytes into typed CFilter objects and builds requests from a line-based frame
 * file. find chooses candidate parsers by the first byte, mostly by its high four bits, and
 * returns the first fromArray result that is not null, so the order of tries decides which type
 * wins when several would accept the same bytes. load reads lines through IFile, parses each with
 * find, and links the filters into CRequest groups, using each filter's Flag bits to start a
 * group, switch to burst payload mode and close a group.
 */
using System;

	public class CProbeFilter
	{
		/// <summary>
		/// Null or empty input gives null; with withCustomFrame false, bytes that no parser accepts
		/// also give null.
		/// </summary>
		public static CFilter find(byte[] data, bool withCustomFrame)
        {
            CFilter file;
            if (data != null && data.Length != 0)
            {
                // If none of these three match, the later tests cannot match a first byte in this
                // range either, so only the custom-frame fallback remains.
                if ((data[0] & 0xF0) == 0x40)
                {
                    CFilter cDlnb;
                    if ((cDlnb = CFrameDlnbCfgRequest.fromArray(data)) != null)
                        return cDlnb;
                    if ((cDlnb = CFrameDlnbConfig.fromArray(data)) != null)
                        return cDlnb;
                    if ((cDlnb = CFrameDlnbCommit.fromArray(data)) != null)
                        return cDlnb;
                }
                byte command = data[0];
                // A first byte of 0x7F is handled here only; the else-if keeps it out of the group
                // below, even though its high four bits are also 7.
                if (command == 0x7F)
                {
                    if ((file = CNvramEnterPersoWo.fromArray(data)) != null)
                        return file;
                    if ((file = CNvramEnterPersoRo.fromArray(data)) != null)
                        return file;
                    if ((file = CNvramEnterProgWo.fromArray(data)) != null)
                        return file;
                    if ((file = CNvramEnterProgWoBurst.fromArray(data)) != null)
                        return file;
                    if ((file = CNvramEnterProgRo.fromArray(data)) != null)
                        return file;
                    if ((file = CNvramEnterPersoWoRle.fromArray(data)) != null)
                        return file;
                    if ((file = CNvramEnterPersoWoRleBurst.fromArray(data)) != null)
                        return file;
                    if ((file = CNvramEnterProgWoLz.fromArray(data)) != null)
                        return file;
                    if ((file = CNvramEnterProgWoLzBurst.fromArray(data)) != null)
                        return file;
                    if ((file = CNvramWrite.fromArray(data)) != null)
                        return file;
                    if ((file = CNvramRead.fromArray(data)) != null)
                        return file;
                    if ((file = CNvramConfirm.fromArray(data)) != null)
                        return file;
                }
                else if ((command & 0xF0) == 0x70)
                {
                    if ((file = CFrameUbAvail.fromArray(data)) != null)
                        return file;
                    if ((file = CFrameUbPin.fromArray(data)) != null)
                        return file;
                    if ((file = CFrameUbInUse.fromArray(data)) != null)
                        return file;
					if ((file = CFrameUbFreq.fromArray(data)) != null)
						return file;
					if ((file = CFrameUbSwitches.fromArray(data)) != null)
						return file;
                    if ((file = CFramePowerOffII.fromArray(data)) != null)
                        return file;
                    if ((file = CFrameSwitchOnCwCenterII.fromArray(data)) != null)
                        return file;
                    if ((file = CFrameSwitchOnCwCenter20MHZII.fromArray(data)) != null)
                        return file;
					if ((file = CFrameSwitchAllOnII.fromArray(data)) != null)
						return file;
					if ((file = CFrameChannelChangeII.fromArray(data)) != null)
						return file;
					if ((file = CFramePowerOffIIPin.fromArray(data)) != null)
						return file;
					if ((file = CFrameSwitchOnCwCenterIIPin.fromArray(data)) != null)
						return file;
					if ((file = CFrameSwitchOnCwCenter20MHZIIPin.fromArray(data)) != null)
						return file;
					if ((file = CFrameSwitchAllOnIIPin.fromArray(data)) != null)
						return file;
					if ((file = CFrameChannelChangeIIPin.fromArray(data)) != null)
						return file;
				}
                if ((data[0] & 0xF0) == 0xA0)
                {
                    if ((file = CNvramCodeRelocate.fromArray(data)) != null)
                        return file;
                    if ((file = CNvramCrc.fromArray(data)) != null)
                        return file;
                    if ((file = CFrameReset.fromArray(data)) != null)
                        return file;
                    if ((file = CLornerexResetDB.fromArray(data)) != null)
                        return file;
                    if ((file = CLornerexResetDBExt.fromArray(data)) != null)
                        return file;
                    if ((file = CLornerexGetTemperature.fromArray(data)) != null)
                        return file;
                    if ((file = CFrameGetCfgVersion.fromArray(data)) != null)
                        return file;
                    // These two parsers are tried only when FULL_VERSION is set.
                    if (Module1.FULL_VERSION)
                    {
                        if ((file = CMxlUnlock.fromArray(data)) != null)
                            return file;
                        if ((file = CSelladorFilter.fromArray(data)) != null)
                            return file;
                    }
                }
                if ((data[0] & 0xF0) == 0xB0)
                {
                    if ((file = CFrameGetSwVersion.fromArray(data)) != null)
                        return file;
                    if ((file = CFrameDaisyChainDiscover.fromArray(data)) != null)
                        return file;
					if ((file = CFrameDaisyChainConfig.fromArray(data)) != null)
						return file;
				}
                if ((data[0] & 0xF0) == 0xE0)
                {
                    if ((file = CFramePowerOffI.fromArray(data)) != null)
                        return file;
                    if ((file = CFrameChannelChangeI.fromArray(data)) != null)
                        return file;
					if ((file = CFramePowerOffIPin.fromArray(data)) != null)
						return file;
					if ((file = CFrameChannelChangeIPin.fromArray(data)) != null)
						return file;
					command = data[0];
					// CDiSEqCFrame is tried for the framing bytes E0 to E3 only.
					if (command >= 0xE0 && command <= 0xE3)
					{
                        if ((file = CDiSEqCFrame.fromArray(data)) != null)
                            return file;
                    }
                }
                // Any non-empty input that no parser accepted becomes a CCustomFrame here; the
                // one-argument find passes true.
                if (Module1.FULL_VERSION && withCustomFrame)
                    return (CFilter)new CCustomFrame(data);
            }
            return null;
        }

		public static CFilter find(byte[] data)
		{
			return CProbeFilter.find(data, true);
		}

		/// <summary>
		/// Returns one CRequest holding the parsed groups, or null when the file has an invalid
		/// line or yields no groups.
		/// </summary>
		public static CRequest load(IFile file)
		{
			int field = 0;
			// Slots for request groups; field is the slot being filled.
			CRequest[] reqs = new CRequest[1024];
			CFilter lastFilter = (CFilter)null;
			bool largePayload = false;
			int payloadChunkSize = 0;
			byte[] data;
			while (field < reqs.Length)
			{
				data = file.readLine();
				// In burst mode, lines whose length equals the chunk size are parsed as
				// CNvramWriteBurst and appended straight to the chain, without going through find.
				if (largePayload && lastFilter != null && data != null)
				{
					// The chunk size is taken from the first line of a burst run and only 16 or 32
					// is accepted; otherwise it stays 0 and non-empty lines skip the burst loop.
					if (0 == payloadChunkSize)
					{
						int length = data.Length;
						if (32 == length || 16 == length)
							payloadChunkSize = length;
					}
					while (data != null && payloadChunkSize == data.Length)
					{
						lastFilter.Next = CNvramWriteBurst.fromArray(data);
						// A failed burst parse leaves lastFilter.Next null and hands that line on
						// to find below.
						if (lastFilter.Next == null)
							break;
						data = file.readLine();
						lastFilter = lastFilter.Next;
					}
				}
				CFilter filter = CProbeFilter.find(data);
				// find returns null both at end of file, where data is null, and for an
				// unparseable line. The current slot is counted if it holds a group and the array
				// is trimmed to that count; an invalid line also shows an error and resets the
				// count to 0, so load returns null. Example: at end of file with field 2 and
				// reqs[2] in use, three groups are kept.
				if (filter == null)
				{
					if (reqs[field] != null)
						++field;
					if (data != null)
					{
						string hex = CStringConverter.ToHex(data, data.Length);
						Module1.showError("Invalid command: " + hex);
						field = 0;
					}
					Array.Resize<CRequest>(ref reqs, field);
					break;
				}
				// Flag bit 1 starts a new group, moving past the current slot if it is in use; bit
				// 16 then turns burst mode on, otherwise it is turned off.
				if ((1U & (uint)filter.Flag) != 0U)
				{
					if (reqs[field] != null)
						++field;
					if (((uint)filter.Flag & 16U) != 0U)
					{
						largePayload = true;
						payloadChunkSize = 0;
					}
					else
						largePayload = false;
				}
				int count = reqs.Length;
				// When field reaches the last slot the array grows by 1024, for example from 1024
				// to 2048 at field 1023.
				if (field == count - 1)
					Array.Resize<CRequest>(ref reqs, count + 1024);
				// The first filter of a slot becomes that group's head; later filters are linked
				// after the previous one.
				if (reqs[field] == null)
				{
					reqs[field] = new CRequest(filter);
					lastFilter = filter;
				}
				else
				{
					lastFilter.Next = filter;
					lastFilter = filter;
				}
				// Flag bit 8 closes the group, so the next filter starts a new slot and burst mode
				// ends.
				if (((uint)filter.Flag & 8U) != 0U)
				{
					largePayload = false;
					payloadChunkSize = 0;
					++field;
				}
			}
			// Both ways out of the loop, the break and the loop test, reach this close.
			file.close();
			CRequest cRequest;
			if (reqs.Length != 0)
				cRequest = new CRequest(reqs);
			else
				cRequest = (CRequest)null;
			return cRequest;
		}

		/// <summary>
		/// A null filename returns null without opening anything.
		/// </summary>
		public static CRequest load(string filename)
		{
			if (filename == (string)null)
				return (CRequest)null;
			else
				return CProbeFilter.load((IFile)new CDiseqcFile(filename));
		}
	}
