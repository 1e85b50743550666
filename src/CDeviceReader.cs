/*
 * Reads data from a CPic device into a byte array or into the BurnIn, CLongTermLog and CSpectrum
 * objects held in Params. Most reads send a mode frame, then repeat CNvramRead requests for the
 * bytes still missing until the total is reached, a chunk comes back empty or an answer fails, and
 * then call pic.burst_term. Params carries the shared state: the progress atom set as a
 * percentage, the objects that receive the data, and the chunk and compression settings. The LZ
 * variants use a 4-byte prefix whose first two bytes give the packed length, then call
 * Module1.decompressLz.
 */
using System;

	public class CDeviceReader
	{
        /// <summary>
        /// Settings and targets passed to every read; each method uses only the fields it needs:
        /// BurnIn, LTL with Index, or Spectrum, plus Progress when it is set.
        /// </summary>
        public class Params
        {
            public CProgress.CAtom Progress;
            public CBurnIn BurnIn;
            public CSpectrum Spectrum;
            /// <summary>
            /// Optional callback that OnLongTermLog raises with the log just read; when it is null,
            /// nothing is raised.
            /// </summary>
            public Action<CLongTermLog> LongTermLog;
            /// <summary>
            /// Both log reads write into LTL[Index], so Index must be a valid position before
            /// either is called, or the lookup throws before any frame is sent.
            /// </summary>
            public CLongTermLog[] LTL;
            public int Index;

            /// <summary>
            /// Largest chunk Config asks for in one CNvramRead; with the default 0x1F, a 100-byte
            /// read takes requests of 31, 31, 31 and 7.
            /// </summary>
            public int readSize = 0x1F;
            /// <summary>
            /// Cast to byte and sent in the CNvramEnterCaptureRo frame; only ReadSpectrumLZ uses
            /// it.
            /// </summary>
            public byte compressMask = 3;

            public Params()
            {
            }

            /// <summary>
            /// Integer percent of step over count; a count of 0 is skipped to avoid dividing by
            /// zero, and step 3 of count 8 gives 300 / 8 = 37.
            /// </summary>
            public void OnProgress(int step, int count)
            {
                if (count != 0)
                {
                    CProgress.CAtom progress = this.Progress;
                    if (progress != null)
                        progress.Percent = (uint)(step * 100 / count);
                }
            }

            /// <summary>
            /// LTL is indexed only when a callback is set, so without a callback LTL and idx are
            /// never checked.
            /// </summary>
            public void OnLongTermLog(int idx)
            {
                if (this.LongTermLog != null)
                    this.LongTermLog((CLongTermLog)this.LTL[idx]);
            }
        }

		/// <summary>
		/// Returns exactly size bytes read after a CNvramEnterPersoRo frame at offset, or null when
		/// fewer arrive; with size 0 no CNvramRead is sent and an empty array is returned.
		/// </summary>
		public static byte[] Config(CPic pic, int offset, int size, CDeviceReader.Params @params)
		{
			byte[] image = new byte[size];
			int length = 0;
			int readSize = @params.readSize;
			// Progress starts at 0; the size check avoids dividing by zero, as in every read
			// below.
			if (size != 0)
			{
				CProgress.CAtom progress = @params.Progress;
				if (progress != null)
					progress.Percent = (uint)(0 / size);
			}
            // A null answer to the mode frame skips all reads, so length stays 0 and any non-empty
            // request returns null.
            if (pic.send_frame(new CNvramEnterPersoRo(offset)) != null)
            {
                CNvramRead cNvramRead = new CNvramRead();
                if (0 != size)
                {
                    do
                    {
                        int remaining = size - length;
                        cNvramRead.Count = remaining <= readSize ? remaining : readSize;
                        // A failed answer or a zero result from CByteArray.Copy ends the read
                        // early; the partial data is then dropped by the length check at the end.
                        if (cNvramRead.onAnswer(pic.send_frame(cNvramRead)) != 0 || CByteArray.Copy(cNvramRead.Data, image, length) == 0)
                        {
                            break;
                        }
                        else
                        {
                            // The offset advances by what the device returned, which may be less
                            // than Count; the next Count asks only for the remainder.
                            length = cNvramRead.Data.Length + length;
                            CProgress.CAtom progress = @params.Progress;
                            if (progress != null)
                            {
                                progress.Percent = (uint)(length * 100 / size);
                            }

                            if (length == size)
                            {
                                break;
                            }
                        }
                    }
                    while (true);
                }
            }
            // burst_term runs whether or not the mode frame was answered.
            pic.burst_term();
            // size * 100 / size is 100 for any non-zero size, so progress ends at 100 even when
            // the read stopped short.
            if (size != 0)
            {
                CProgress.CAtom progress = @params.Progress;
                if (progress != null)
                    progress.Percent = (uint)(size * 100 / size);
            }

            if (length != size)
                return null;
            else
                return image;
		}

		/// <summary>
		/// Reads a header and then the body of a record at offset into Params.BurnIn; nothing is
		/// returned, so success shows only through the BurnIn object.
		/// </summary>
		public static void BurnIn(CPic pic, int offset, int size, CDeviceReader.Params @params)
		{
			if (size != 0)
			{
				CProgress.CAtom progress = @params.Progress;
				if (progress != null)
					progress.Percent = (uint)(0 / size);
			}
            if (pic.send_frame(new CNvramEnterProgRo(offset)) != null)
            {
                CNvramRead cNvramRead = new CNvramRead();
                Module1.Sleep(100U);
                // The first read asks for 8 bytes, taken as the header; the device may return
                // fewer, and the body size is reduced by what actually came back.
                cNvramRead.Count = 8;
                if (cNvramRead.onAnswer(pic.send_frame(cNvramRead)) == 0)
                {
                    // Example: size 1032 with an 8-byte header leaves 1024 body bytes; from here
                    // on, both the loop and the progress updates use this reduced size.
                    size = size - cNvramRead.Data.Length;
                    // When setHeader rejects the header, no body is read, but burst_term still
                    // runs.
                    if (@params.BurnIn.setHeader(cNvramRead.Data, size))
                    {
                        int received = 0;
                        if (0 < size)
                        {
                            do
                            {
                                // Each request asks for the whole remainder; the device decides
                                // how much one answer carries.
                                cNvramRead.Count = size - received;
                                // The loop stops on a failed answer, an empty chunk or when
                                // BurnIn.add rejects a chunk.
                                if (cNvramRead.onAnswer(pic.send_frame(cNvramRead)) != 0 || cNvramRead.Data.Length == 0 || !@params.BurnIn.add(cNvramRead.Data))
                                {
                                    break;
                                }
                                else
                                {
                                    received = cNvramRead.Data.Length + received;
                                    if (size != 0)
                                    {
                                        CProgress.CAtom progress = @params.Progress;
                                        if (progress != null)
                                        {
                                            progress.Percent = (uint)(received * 100 / size);
                                        }
                                    }
                                }
                            }
                            while (received < size);
                        }
                    }
                }
            }
            pic.burst_term();
            // A body size of 0 skips this final update, so progress is left at 0.
            if (size != 0)
            {
                CProgress.CAtom progress = @params.Progress;
                if (progress != null)
                    progress.Percent = (uint)(size * 100 / size);
            }
        }

        /// <summary>
        /// Uses the same header-then-body sequence as BurnIn, but the data goes to LTL[Index] and
        /// OnLongTermLog is raised at the end.
        /// </summary>
        public static void LongTermLog(CPic pic, int offset, int size, CDeviceReader.Params @params)
        {
            CLongTermLog cLongTermLog = @params.LTL[@params.Index];
            if (size != 0)
            {
                CProgress.CAtom progress = @params.Progress;
                if (progress != null)
                    progress.Percent = (uint)(0 / size);
            }
            if (pic.send_frame(new CNvramEnterProgRo(offset)) != null)
            {
                CNvramRead cNvramRead = new CNvramRead();
                Module1.Sleep(100U);
                cNvramRead.Count = 8;
                if (cNvramRead.onAnswer(pic.send_frame(cNvramRead)) == 0)
                {
                    size = size - cNvramRead.Data.Length;
                    if (cLongTermLog.setHeader(cNvramRead.Data, size))
                    {
                        int received = 0;
                        if (0 < size)
                        {
                            do
                            {
                                cNvramRead.Count = size - received;
                                if (cNvramRead.onAnswer(pic.send_frame(cNvramRead)) != 0 || cNvramRead.Data.Length == 0 || !cLongTermLog.add(cNvramRead.Data))
                                {
                                    break;
                                }
                                else
                                {
                                    received = cNvramRead.Data.Length + received;
                                    if (size != 0)
                                    {
                                        CProgress.CAtom progress = @params.Progress;
                                        if (progress != null)
                                        {
                                            progress.Percent = (uint)(received * 100 / size);
                                        }
                                    }
                                }
                            }
                            while (received < size);
                        }
                    }
                }
            }
            pic.burst_term();
            if (size != 0)
            {
                CProgress.CAtom progress = @params.Progress;
                if (progress != null)
                    progress.Percent = (uint)(size * 100 / size);
            }
            // Raised after each call that gets this far, including ones where the mode frame,
            // header or body read failed, so the callback can receive an incomplete log.
            @params.OnLongTermLog(@params.Index);
        }

		/// <summary>
		/// Reads an LZ-compressed long-term log: the prefix and the packed bytes are gathered in
		/// one buffer and then decompressed into LTL[Index].
		/// </summary>
		public static void LongTermLogLZ(CPic pic, int offset, int size, CDeviceReader.Params @params)
		{
			CLongTermLog cLongTermLog = @params.LTL[@params.Index];
			CByteArray buffer = new CByteArray(0);
			if (size != 0)
			{
				CProgress.CAtom progress = @params.Progress;
				if (progress != null)
					progress.Percent = (uint)(0 / size);
			}
			if (pic.send_frame(new CNvramEnterProgRoLZ(offset)) != null)
			{
				CNvramRead cNvramRead = new CNvramRead();
				cNvramRead.setTimeoutSec(8);
				Module1.Sleep(50U);
				// The first read asks for 10 bytes, so the answer can hold the 4-byte prefix plus
				// up to 6 payload bytes.
				cNvramRead.Count = 10;
                if (cNvramRead.onAnswer(pic.send_frame(cNvramRead)) == 0)
                {
                    buffer.PushBack(cNvramRead.Data, 0, cNvramRead.Data.Length);
                    // An answer shorter than the prefix stops reading here; the short buffer still
                    // reaches decompressLz below.
                    if (4 <= ((byte[])buffer).Length)
                    {
                        // Worked example: prefix bytes 0x01 0x20 give packedLength = 288 payload bytes.
                        int packedLength = ((byte[])buffer)[0] << 8 | ((byte[])buffer)[1];
                        // length counts the payload bytes already received past the prefix; with a
                        // 10-byte first answer and a packed length of 288, length is 6 and the
                        // next request asks for 282.
                        int length = ((byte[])buffer).Length - 4;
                        if (length < packedLength)
                        {
                            do
                            {
                                cNvramRead.Count = packedLength - length;
                                // A failed read or an empty chunk ends the loop; otherwise a device
                                // that stops sending would be asked forever.
                                if (cNvramRead.onAnswer(pic.send_frame(cNvramRead)) != 0 || cNvramRead.Data.Length == 0)
                                {
                                    break;
                                }
                                else
                                {
                                    length = cNvramRead.Data.Length + length;
                                    buffer.PushBack(cNvramRead.Data, 0, cNvramRead.Data.Length);
                                    // Progress here is relative to the packed length, not the
                                    // caller's size.
                                    if (packedLength != 0)
                                    {
                                        CProgress.CAtom progress = @params.Progress;
                                        if (progress != null)
                                        {
                                            progress.Percent = (uint)(length * 100 / packedLength);
                                        }
                                    }
                                }
                            }
                            while (length < packedLength);
                        }
                    }
                }

                // Unlike the other reads, burst_term is called only when the mode frame was
                // answered.
                pic.burst_term();
			}
			if (((byte[])buffer) != null)
			{
				// Output is sized to the caller's uncompressed size. setFullDB runs only if
				// Module1.decompressLz succeeds, but OnLongTermLog is raised either way.
				byte[] log = new byte[size];
				// decompressLz receives the whole buffer, prefix included.
				if (Module1.decompressLz((byte[])buffer, log))
					cLongTermLog.setFullDB(log);
				@params.OnLongTermLog(@params.Index);
			}
			if (size != 0)
			{
				CProgress.CAtom progress = @params.Progress;
				if (progress != null)
					progress.Percent = (uint)(size * 100 / size);
			}
		}

		/// <summary>
		/// Reads Spectrum.Size raw bytes after a CNvramEnterCaptureRo frame, adding each chunk to
		/// Spectrum as it arrives; returns without sending anything when pic, params or Spectrum is
		/// null.
		/// </summary>
		public static void ReadSpectrum(CPic pic, CDeviceReader.Params @params)
		{
			if (pic == null || @params == null || @params.Spectrum == null)
				return;
            // The answer to the mode frame is not checked; the first read below decides whether
            // any data is taken.
            pic.send_frame(new CNvramEnterCaptureRo());
            Module1.Sleep(100U);
            int received = 0;
            int count = @params.Spectrum.Size;
            CNvramRead cNvramRead = new CNvramRead();
            cNvramRead.Count = count;
            if (cNvramRead.onAnswer(pic.send_frame(cNvramRead)) == 0)
            {
                do
                {
                    // Each chunk is added before the empty check, so an empty answer is also
                    // passed to add.
                    @params.Spectrum.add(cNvramRead.Data);
                    int length = ((byte[])cNvramRead.Data).Length;
                    received = length + received;
                    if (count != 0)
                    {
                        CProgress.CAtom progress = @params.Progress;
                        if (progress != null)
                            progress.Percent = (uint)(received * 100 / count);
                    }

                    // Stops on an empty chunk or once count bytes have arrived, and a failed
                    // answer ends the loop in the while test; for example, count 512 answered with
                    // 300 and then 212 takes two reads.
                    if (length == 0 || received == count) break;
                    cNvramRead.Count = count - received;
                    Module1.Sleep(20U);
                }
                while (cNvramRead.onAnswer(pic.send_frame(cNvramRead)) == 0);
            }
            pic.burst_term();
        }

		/// <summary>
		/// Reads an LZ-compressed spectrum: the 4-byte prefix is read alone, then the packed
		/// payload, and the decompressed result is added to Spectrum in one call.
		/// </summary>
		public static void ReadSpectrumLZ(CPic pic, CDeviceReader.Params @params)
		{
            CSpectrum cspectrum;
            if (pic == null || @params == null || (cspectrum = @params.Spectrum) == null)
                return;
            // compressMask, 3 by default, is sent in the mode frame.
            CNvramEnterCaptureRo c = new CNvramEnterCaptureRo((byte)@params.compressMask);
            c.Sleep = 2U;
            pic.send_frame(c);
            int received = 0;
            int count = cspectrum.Size;
            CByteArray buffer = new CByteArray(0);
            CNvramRead cNvramRead = new CNvramRead();
            cNvramRead.Count = 4;
            cNvramRead.Sleep = 1U;
            // A prefix shorter than its 4 bytes is taken as a failed read.
            if (cNvramRead.onAnswer(pic.send_frame(cNvramRead)) == 0 && 4 <= cNvramRead.Data.Length)
            {
                buffer.PushBack(cNvramRead.Data, 0, cNvramRead.Data.Length);
                int packedLength = ((byte[])buffer)[0] << 8 | ((byte[])buffer)[1];
                // Unlike the log path, the prefix read holds only the prefix, so all packedLength payload
                // bytes are requested next.
                cNvramRead.Count = packedLength;
                Module1.Sleep(20U);
                if (cNvramRead.onAnswer(pic.send_frame(cNvramRead)) == 0)
                {
                    do
                    {
                        int length = cNvramRead.Data.Length;
                        // received counts payload bytes only, because the prefix went into the
                        // buffer before this loop.
                        received = length + received;
                        buffer.PushBack(cNvramRead.Data, 0, cNvramRead.Data.Length);
                        if (packedLength != 0)
                        {
                            CProgress.CAtom progress = @params.Progress;
                            if (progress != null)
                                progress.Percent = (uint)(received * 100 / packedLength);
                        }

                        // An empty chunk or a complete payload ends the loop; a failed answer ends
                        // it in the while test.
                        if (length == 0 || received == packedLength)
                            break;
                        cNvramRead.Count = packedLength - received;
                        Module1.Sleep(20U);
                    }
                    while (cNvramRead.onAnswer(pic.send_frame(cNvramRead)) == 0);
                }
            }
            // burst_term runs even when the prefix read failed.
            pic.burst_term();
            if (((byte[])buffer) != null)
            {
                // The decompressed result is expected to be Spectrum.Size bytes; it is added only
                // if Module1.decompressLz succeeds.
                byte[] samples = new byte[count];
                // No final progress update is made in this method, so progress stays at the last
                // packed percentage.
                if (Module1.decompressLz((byte[])buffer, samples))
                    @params.Spectrum.add(samples);
            }
        }

		/// <summary>
		/// Restarts a spectrum acquisition and reads the LZ-compressed result, which goes to
		/// Spectrum.addDiff rather than add.
		/// </summary>
		public static void ReadSpectrumAgain(CPic pic, CDeviceReader.Params @params)
		{
            CSpectrum cspectrum;
            if (pic == null || @params == null || (cspectrum = @params.Spectrum) == null)
                return;
            CSpectrumAcquisitionRestart acquisitionRestart = new CSpectrumAcquisitionRestart();
            acquisitionRestart.Sleep = (uint)@params.Spectrum.getTimeout();
            int count = cspectrum.Size;
            CByteArray buffer = new CByteArray(0);
            CNvramRead cNvramRead = new CNvramRead();
            cNvramRead.Sleep = 1U;
            if (acquisitionRestart.onAnswer(pic.send_frame(acquisitionRestart)) == 0)
            {
                Module1.Sleep(20U);
                // The restart answer may already carry the prefix and some payload; a separate
                // 4-byte prefix read is made only when it holds fewer than 4 bytes.
                if (acquisitionRestart.Data != null && 4 <= ((byte[])acquisitionRestart.Data).Length)
                {
                    buffer.PushBack(acquisitionRestart.Data, 0, ((byte[])acquisitionRestart.Data).Length);
                }
                else
                {
                    cNvramRead.Count = 4;
                    if (cNvramRead.onAnswer(pic.send_frame(cNvramRead)) == 0)
                        buffer.PushBack(cNvramRead.Data, 0, cNvramRead.Data.Length);
                    Module1.Sleep(20U);
                }
                if (4 <= ((byte[])buffer).Length)
                {
                    int packedLength = ((byte[])buffer)[0] << 8 | ((byte[])buffer)[1];
                    // Example: a 64-byte restart answer whose prefix gives 100 leaves length at 60
                    // and makes a first request of 40.
                    int length = ((byte[])buffer).Length - 4;
                    cNvramRead.Count = packedLength - length;
                    // When the restart answer already held the full payload, Count is 0 or less
                    // and no read is made.
                    if (cNvramRead.Count > 0)
                    {
                        while (cNvramRead.onAnswer(pic.send_frame(cNvramRead)) == 0)
                        {
                            int chunk = cNvramRead.Data.Length;
                            length = chunk + length;
                            buffer.PushBack(cNvramRead.Data, 0, cNvramRead.Data.Length);
                            if (packedLength != 0)
                            {
                                CProgress.CAtom progress = @params.Progress;
                                if (progress != null)
                                    progress.Percent = (uint)(length * 100 / packedLength);
                            }

                            if (chunk == 0 || length == packedLength)
                            {
                                break;
                            }

                            cNvramRead.Count = packedLength - length;
                            Module1.Sleep(20U);
                            if (cNvramRead.Count <= 0)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            // burst_term runs even when the restart frame failed.
            pic.burst_term();
            byte[] samples;
            if (((byte[])buffer) != null)
            {
                samples = new byte[count];
                if (Module1.decompressLz((byte[])buffer, samples))
                    @params.Spectrum.addDiff(samples);
            }
        }
	}
