/*
 * Runs a background thread that takes request chains from the IPC object and runs each link
 * against the programmer through CPic and CVersion, raising Progress, Detection and Exit events.
 * Requests are linked through Next, and one progress atom is reserved per link before the chain
 * starts, so the handlers and the per-type step counts in init_progress must stay in step. After
 * each link the progress moves to the next atom and the link's Done callback runs. On a failure
 * without ContinueOnError, the middle links are skipped and the error code is copied to them.
 * Start must follow construction, and Stop ends the loop by posting an EXIT request.
 */
using System;
using System.IO;
using System.Threading;


public class CWorker
{
    /// <summary>
    /// Raised after each detection attempt, with null when the driver could not be initialised.
    /// </summary>
    public delegate void DetectionEventHandler(ProgrammerInfo pi);
    public event DetectionEventHandler Detection;

    public delegate void ProgressEventHandler(CProgress progress);
    public event ProgressEventHandler Progress;

    public delegate void ExitEventHandler();
    public event ExitEventHandler Exit;

    /// <summary>
    /// The thread is only created here and does not run until Start is called, so handlers can
    /// subscribe to the events first.
    /// </summary>
    public CWorker(CIPC ipc)
    {
        m_ipc = ipc;
        m_stopped = false;
        m_pic = new CPic();
        m_resource = new CResource();
        m_version = CVersion.Instance();
        Thread thread = new Thread(new ThreadStart(entryPoint));
        m_thread = thread;
        thread.Name = "Worker";
    }

    public void Start() => m_thread.Start();

    /// <summary>
    /// Posting EXIT lets the loop finish the current request before it breaks, while detaching the
    /// console and calling stop on the driver act at once from the calling thread.
    /// </summary>
    public void Stop()
    {
        m_ipc.post(new CRequest(CRequest.TYPE.EXIT));
        console_add(null);
        m_pic.stop();
    }

    /// <summary>
    /// Becomes true only after the worker thread has closed the driver, just before Exit is raised.
    /// </summary>
    public bool Stopped() => m_stopped;

    public CIPC IPC => m_ipc;

    public CResource Resource => m_resource;

    public uint Dll => m_pic.Dll;

    public ushort Firmware => m_firmware;

    public CVersion Version => m_version;

    /// <summary>
    /// The previous console is disconnected before it is replaced, and null detaches it; the driver
    /// is given the same console, so both write to one target.
    /// </summary>
    public void console_add(CConsole console)
    {
        CConsole console2 = m_console;
        if (console2 is not null) console2.disconnect();

        m_console = console;
        m_pic.Console = console;
    }

    /// <summary>
    /// Only detaches when the given console is the one registered, so a stale console cannot remove
    /// a newer one.
    /// </summary>
    public void console_del(CConsole console)
    {
        if (ReferenceEquals(console, m_console)) console_add(null);
    }

    #region self-test
    /// <summary>
    /// Reads each burn-in block of the probed OS layout, with each read capped at 0xfa8 bytes. For
    /// example, a block from 0 to 0x1fff gives 0x2000, which is cut to 0xfa8. Nothing is read when
    /// the fast probe reports an unknown OS.
    /// </summary>
    private void SELFTEST_BURNIN(CRequest req)
    {
        Block[] layout;
        OS os = (OS)m_version.probe(m_pic, m_progress.Atom, false).Os;
        if (os != OS.UNKNOWN)
        {
            layout = CMemory.get_Layout(os)[Block.TYPE.BURNIN];
            CDeviceReader.Params args = new CDeviceReader.Params();
            args.BurnIn = req.BurnIn;
            for (int index = 0; index < layout.Length; ++index)
            {
                int len = Math.Min((int)layout[index].End - (int)layout[index].Begin + 1, 0xfa8);
                args.Progress = Module1.progressSlice(m_progress.Atom, index, layout.Length);
                CDeviceReader.BurnIn(m_pic, (int)layout[index].Begin, len, args);
            }
        }
    }

    /// <summary>
    /// Collects one long-term log per LTL block in programming mode, using the LZ reader when the
    /// first probed device supports it.
    /// </summary>
    private void SELFTEST_LTL(CRequest req)
    {
        CDeviceReader.Params args;
        Block[] layout;
        CVersion.Probe probe = m_version.probe(m_pic, m_progress.Atom, false);
        OS os = (OS)probe.Os;
        if (os != OS.UNKNOWN)
        {
            layout = CMemory.get_Layout(os)[Block.TYPE.LTL];
            args = new CDeviceReader.Params();
            args.LongTermLog = req.LongTermLog;
            args.LTL = new CLongTermLog[layout.Length];
            // The request's callback is called once with null before any block is read.
            args.LongTermLog(null);
            m_pic.enterProgMode(4u);
            // args.Index serves as the loop counter so that the readers see which log slot they
            // are filling.
            for (args.Index = 0; args.Index < layout.Length; args.Index++)
            {
                args.LTL[args.Index] = new CLongTermLog();
                // Each read is capped at 0x1000 bytes, and each block gets its own slice of the
                // current progress atom.
                int len = Math.Min((int)layout[args.Index].End - (int)layout[args.Index].Begin + 1, 0x1000);
                args.Progress = Module1.progressSlice(m_progress.Atom, args.Index, layout.Length);
                if (probe.Devices[0].supportLZ())
                {
                    CDeviceReader.LongTermLogLZ(m_pic, (int)layout[args.Index].Begin, len, args);
                }
                else
                {
                    CDeviceReader.LongTermLog(m_pic, (int)layout[args.Index].Begin, len, args);
                }
            }
            m_pic.leaveProgMode();
        }
    }

    /// <summary>
    /// Uses the probe already stored on the request instead of probing again, and does nothing
    /// without a known OS.
    /// </summary>
    private void SELFTEST_SPECTRUM(CRequest req)
    {
        uint firmware;
        CDeviceReader.Params args;
        CVersion.Probe probe = req.Probe;
        if (probe is not null && (OS)probe.Os != OS.UNKNOWN)
        {
            args = new CDeviceReader.Params();
            args.Spectrum = req.Spectrum;
            args.Progress = m_progress.Atom;
            // A read-again request keeps the previous spectrum data, since clear is called only on
            // the other path.
            if (req.Spectrum.isReadAgain())
            {
                CDeviceReader.ReadSpectrumAgain(m_pic, args);
            }
            else
            {
                req.Spectrum.clear(probe.Os);
                OS os = (OS)probe.Os;
                firmware = probe.Firmware;
                // LZ reading depends on a firmware threshold per OS. For example, the third OS in
                // this check at firmware 22 passes its threshold of 21, but not 23, so it gets
                // mask 3. The first OS never reaches mask 7.
                bool lz = (os == OS.BROADCOM && firmware >= 0x1a0000)
                    || (os == OS.MXLLORNEREX && firmware >= 9)
                    || (os == OS.ENTROPIC && firmware >= 21);
                if (lz)
                {
                    if ((os == OS.MXLLORNEREX && firmware >= 10) || (os == OS.ENTROPIC && firmware >= 23))
                    {
                        args.compressMask = 7;
                    }
                    else
                    {
                        args.compressMask = 3;
                    }
                    CDeviceReader.ReadSpectrumLZ(m_pic, args);
                }
                else
                {
                    CDeviceReader.ReadSpectrum(m_pic, args);
                }
            }
        }
    }
    #endregion self-test

    /// <summary>
    /// The created script object is not kept, so any effect comes from its construction.
    /// </summary>
    private void SCRIPT(CRequest req) => new CScript(req.Filename, m_pic, m_version);

    /// <summary>
    /// The sniffer is started in every case, but the buffer is polled only while ContinueOnError
    /// holds and no exit is requested. That flag is checked again after each read. A break is
    /// always sent at the end.
    /// </summary>
    private void SNIFFER_TASK(CRequest req)
    {
        m_pic.startSniffer();
        if (req.ContinueOnError())
        {
            while (!m_ipc.isExit())
            {
                m_pic.readUSBBuffer();
                if (!req.ContinueOnError()) break;
            }
        }
        m_pic.sendBreak();
    }


    /// <summary>
    /// Set by detection, and 0 when no firmware could be read; PROGRAMMER_STATUS compares it
    /// against 512.
    /// </summary>
    private ushort m_firmware;
    private CVersion m_version;
    private CIPC m_ipc;
    private CPic m_pic;
    private CResource m_resource;
    private Thread m_thread;
    /// <summary>
    /// Volatile because it is written by the worker thread and polled from others through Stopped.
    /// </summary>
    private volatile bool m_stopped;
    /// <summary>
    /// Replaced for each new chain by init_progress, and read by onProgress from within driver
    /// callbacks.
    /// </summary>
    private CProgress m_progress;
    private CConsole m_console;


    private void entryPoint()
    {
        CRequest req = null;
        bool cycle = true;
        while (true)
        {
            if (req is null)
            {
                // A null request still gets an empty tracker, and the loop then asks the IPC
                // object again.
                req = m_ipc.Request;
                m_progress = init_progress(req);
                if (req is null) continue;
            }

            // Stop may clear the console from another thread, so it is read once.
            CConsole console = m_console;
            if (console is not null && req.ToString() is not null) console.writeline("Process request: " + req);

            // The delegate is copied to a local first, so a handler removed from another thread
            // cannot leave a null between the check and the call.
            ProgressEventHandler progress = Progress;
            if (progress is not null) progress(m_progress);

            switch (req.Type)
            {
                case CRequest.TYPE.EXIT:
                    cycle = false;
                    break;
                case CRequest.TYPE.LIST:
                    break;
                case CRequest.TYPE.PROGRAMMER_DETECTION:
                    PROGRAMMER_DETECTION(req);
                    break;
                case CRequest.TYPE.PROGRAMMER_STATUS:
                    PROGRAMMER_STATUS(req);
                    break;
                case CRequest.TYPE.PROGRAMMER_TIMINGS:
                    PROGRAMMER_TIMINGS(req);
                    break;
                case CRequest.TYPE.PROGRAMMER_ENTER_PROG:
                    PROGRAMMER_ENTER_PROG(req);
                    break;
                case CRequest.TYPE.PROGRAMMER_LEAVE_PROG:
                    m_pic.leaveProgMode();
                    break;
                case CRequest.TYPE.PROGRAMMER_SEND_FRAME:
                    PROGRAMMER_SEND_FRAME(req);
                    break;
                case CRequest.TYPE.PROGRAMMER_LOAD:
                    PROGRAMMER_LOAD(req);
                    break;
                case CRequest.TYPE.PROGRAMMER_FW_UPDATE:
                    PROGRAMMER_UPDATE(req);
                    break;
                case CRequest.TYPE.DEVICE_RESET:
                    DEVICE_RESET(req);
                    break;
                case CRequest.TYPE.DEVICE_SEND_FRAME:
                    DEVICE_SEND_FRAME(req);
                    break;
                case CRequest.TYPE.DEVICE_PROBE:
                    DEVICE_PROBE(req, full: true);
                    break;
                case CRequest.TYPE.DEVICE_FAST_PROBE:
                    DEVICE_PROBE(req, full: false);
                    break;
                case CRequest.TYPE.DEVICE_LOAD:
                    DEVICE_LOAD(req);
                    break;
                case CRequest.TYPE.DEVICE_DUMP:
                    DEVICE_DUMP(req);
                    break;
                case CRequest.TYPE.SELFTEST_BURNIN:
                    SELFTEST_BURNIN(req);
                    break;
                case CRequest.TYPE.SELFTEST_LTL:
                    SELFTEST_LTL(req);
                    break;
                case CRequest.TYPE.SELFTEST_SPECTRUM:
                    SELFTEST_SPECTRUM(req);
                    break;
                case CRequest.TYPE.SCRIPT:
                    SCRIPT(req);
                    break;
                case CRequest.TYPE.SNIFFER_TASK:
                    SNIFFER_TASK(req);
                    break;
                default:
                    Console.WriteLine("[CWorker] Invalid request {0}", req.Type);
                    break;
            }

            // On exit the loop breaks before the progress jump and Done, so the request running at
            // that moment gets no Done callback.
            if (m_ipc.isExit() || !cycle) break;

            // Moves to the next atom, matching the single add per link in init_progress.
            m_progress.jump();
            if (req.Done is not null) req.Done(req);

            // Chain A(fails) -> B -> C -> D with no ContinueOnError: B and C get A's code and are
            // skipped with a progress jump each, and D gets the code but is still run on the next
            // pass. The walk also stops at the first link that has ContinueOnError, which is then
            // run.
            if (req.ResultCode != 0 && req.Next is not null && !req.ContinueOnError())
            {
                int code = req.ResultCode;
                CRequest failed = req;
                if (req.Next is not null)
                {
                    do
                    {
                        if (req.ContinueOnError()) break;
                        // Each skipped link's atom is passed, so progress stays on the link run.
                        if (req != failed) m_progress.jump();
                        req = req.Next;
                        req.ResultCode = code;
                    }
                    while (req.Next is not null);
                }
            }
            else
            {
                req = req.Next;
            }

            // A null report tells listeners that the whole chain has finished.
            if (req is null)
            {
                progress = Progress;
                if (progress is not null) progress(null);
            }
        }

        // Cleanup runs on the worker thread: the console is detached, the driver is fully closed,
        // and only then is m_stopped set and Exit raised.
        console_add(null);
        Console.WriteLine("[CWorker] Bye ...");
        m_pic.closeDriver(full: true);
        m_stopped = true;
        ExitEventHandler exit = Exit;
        if (exit is not null) exit();
    }

    /// <summary>
    /// Builds one progress atom per link with a step count for each request type. Frame chains are
    /// sized by count_frames, and types not listed get a single step.
    /// </summary>
    private CProgress init_progress(CRequest req)
    {
        CProgress cProgress = new CProgress();
        cProgress.Notify = new Action<CProgress.CAtom>(onProgress);
        if (req is not null)
        {
            do
            {
                switch (req.Type)
                {
                    case CRequest.TYPE.PROGRAMMER_SEND_FRAME:
                        cProgress.add(req.ToString(), count_frames(req.Filter));
                        break;
                    case CRequest.TYPE.DEVICE_PROBE:
                        cProgress.add(req.ToString(), 256);
                        break;
                    case CRequest.TYPE.DEVICE_FAST_PROBE:
                        cProgress.add(req.ToString(), 0x3e8);
                        break;
                    case CRequest.TYPE.DEVICE_RESET:
                        cProgress.add(req.ToString(), 4);
                        break;
                    case CRequest.TYPE.DEVICE_SEND_FRAME:
                        cProgress.add(req.ToString(), count_frames(req.Filter));
                        break;
                    case CRequest.TYPE.DEVICE_LOAD:
                        cProgress.add(req.ToString(), 6);
                        break;
                    case CRequest.TYPE.SELFTEST_BURNIN:
                        cProgress.add(req.ToString(), 28);
                        break;
                    case CRequest.TYPE.SELFTEST_LTL:
                        cProgress.add(req.ToString(), 28);
                        break;
                    case CRequest.TYPE.SELFTEST_SPECTRUM:
                        cProgress.add(req.ToString(), 262);
                        break;
                    case CRequest.TYPE.SCRIPT:
                        cProgress.add(req.ToString(), 2054);
                        break;
                    case CRequest.TYPE.SNIFFER_TASK:
                        cProgress.add(req.ToString(), 256);
                        break;
                    default:
                        cProgress.add(req.ToString(), 1);
                        break;
                }
                req = req.Next;
            }
            while (req is not null);
        }

        return cProgress;
    }

    /// <summary>
    /// Each filter counts as one step plus its Sleep value, which mirrors how DEVICE_SEND_FRAME
    /// advances its step. For example, two filters with Sleep 0 and 3 give 1 + 4 = 5.
    /// </summary>
    private int count_frames(CFilter filter)
    {
        int steps = 0;
        for (; filter is not null; filter = filter.Next)
            steps += (int)filter.Sleep + 1;

        return steps;
    }

    /// <summary>
    /// Reports the whole tracker rather than just the atom, and stays silent once exit has been
    /// requested.
    /// </summary>
    private void onProgress(CProgress.CAtom atom)
    {
        if (!m_ipc.isExit())
        {
            ProgressEventHandler progress = Progress;
            if (progress is not null) progress(m_progress);
        }
    }

    /// <summary>
    /// Reopens the driver and refreshes m_firmware. The req parameter is not read, which is why
    /// PROGRAMMER_UPDATE can pass null.
    /// </summary>
    private void PROGRAMMER_DETECTION(CRequest req)
    {
        Module1.Sleep(200u);
        // The 200 ms pause and the partial close come before initDriver, so each detection starts
        // from a closed driver.
        m_pic.closeDriver(full: false);
        m_firmware = 0;
        ProgrammerInfo info = null;
        if (m_pic.initDriver())
        {
            info = m_pic.getInfo();
            m_firmware = info.firmware;
        }
        else
        {
            m_firmware = m_pic.read_firmware();
        }

        DetectionEventHandler detection = Detection;
        if (detection is not null) detection(info);

        // Timing correction is only done when initDriver succeeded and a non-zero firmware was
        // found.
        if (m_firmware == 0 || info is null) return;

        uint[] timings = m_pic.read_timings();
        if (timings is not null && timings.Length >= 5)
        {
            // Raises each timing to its minimum: 15 for entries 0, 1, 2 and 4, and 150 for entry
            // 3. Timings are sent only if one was raised. For example, {10,20,30,100,15} becomes
            // {15,20,30,150,15}.
            if (timings[0] < 15 || timings[1] < 15 || timings[2] < 15 || timings[4] < 15 || timings[3] < 150)
            {
                if (timings[0] < 15) timings[0] = 15u;
                if (timings[1] < 15) timings[1] = 15u;
                if (timings[2] < 15) timings[2] = 15u;
                if (timings[3] < 150) timings[3] = 150u;
                if (timings[4] < 15) timings[4] = 15u;
                m_pic.send_timings(timings);
            }
        }
    }

    /// <summary>
    /// A request with a null Status is a pure read. Otherwise the voltage, 22 kHz and loop settings
    /// are written first, 500 ms pass, and the status is read back into the same field.
    /// </summary>
    private void PROGRAMMER_STATUS(CRequest req)
    {
        CPic.Status status = req.Status;
        if (status is not null)
        {
            m_pic.send_cmd(status.sta_voltage, timing: true);
            // Each boolean picks one of two configuration codes, 4 or 5 for 22 kHz and 6 or 7 for
            // loop.
            m_pic.send_cmd((CPic.CFG)(req.Status.sta_22kHz ? 4 : 5), timing: true);
            m_pic.send_cmd((CPic.CFG)(req.Status.sta_loop ? 6 : 7), timing: true);
            // The button function and standby settings are only sent when the detected firmware is
            // above 512.
            if (m_firmware > 512)
            {
                m_pic.setButtonFunction(req.Status.btnFunction);
                m_pic.setAutomaticStandby(req.Status.autoStandbyMin);
            }
            Module1.Sleep(500u);
        }
        req.Status = m_pic.read_status();
    }

    /// <summary>
    /// A null Timings array means read the values into the request; otherwise the given values are
    /// sent.
    /// </summary>
    private void PROGRAMMER_TIMINGS(CRequest req)
    {
        uint[] src = req.Timings;
        if (src is null)
            req.Timings = m_pic.read_timings();
        else
            m_pic.send_timings(src);
    }

    private void PROGRAMMER_ENTER_PROG(CRequest req)
    {
        if (m_pic.DevicePowered && m_pic.checkLNBPower(warning: true))
        {
            // Mode 10 is chosen when any bit of 0xff0000 is set in ProgFirmware, so 0x1a0000 gives
            // 10 and 0x15 gives 8.
            m_pic.enterProgMode((req.ProgFirmware & 0xff0000) != 0 ? 10u : 8u);
        }
        else
        {
            Module1.showError("The programmer does not seem to be properly powered\nPlease check the power supply");
            // The non-zero code makes entryPoint skip the rest of the chain unless ContinueOnError
            // is set.
            req.ResultCode = -3;
        }
    }

    private void PROGRAMMER_LEAVE_PROG(CRequest req) => m_pic.leaveProgMode();

    /// <summary>
    /// Writes at most 256 frames to the programmer EEPROM. If the chain is longer than 256 or the
    /// payloads exceed 32768 bytes in total, the count is reset to 0 and an empty frame list is written.
    /// </summary>
    private void PROGRAMMER_SEND_FRAME(CRequest req)
    {
        CPic.CEeprom eeprom = m_pic.Eeprom;
        eeprom.Progress = m_progress.Atom;
        m_pic.setButtonFunction(CPic.BtnFunction.ON_THE_GO);
        CPic.Frame[] array = new CPic.Frame[256];
        CFilter next = req.Filter;
        int count = 0;
        int sum = 0;
        if (next is not null)
        {
            while (!m_ipc.isExit())
            {
                // Filters past 256 are still counted but not stored, so the length check below can
                // see the overflow. If exit is requested during the walk, the frames gathered so
                // far are written.
                if (count < 256)
                {
                    array[count] = next;
                    sum += array[count].send.Length;
                }
                count++;
                next = next.Next;
                if (next is null) break;
            }
            if (count > 256 || sum > 32768)
            {
                count = 0;
            }
        }
        // Trims the 256-slot buffer to the frames kept, which gives an empty array when count was
        // reset to 0.
        Array.Resize(ref array, count);
        eeprom.write(array);
    }

    /// <summary>
    /// Reads the stored probe filter back from the EEPROM, parses it into a configuration, and
    /// keeps the loaded probe on the request.
    /// </summary>
    private void PROGRAMMER_LOAD(CRequest req)
    {
        CPic.CEeprom eeprom = m_pic.Eeprom;
        eeprom.Progress = m_progress.Atom;
        req.Probe = m_version.load(CRequestParser.Config(CProbeFilter.load(eeprom)));
    }

    /// <summary>
    /// Runs only for firmware update requests whose bootloader entry succeeds.
    /// </summary>
    private void PROGRAMMER_UPDATE(CRequest req)
    {
        if (req is CFwUpdateRequest && m_pic.enterBootloader())
        {
            ParseLib parseLib = new ParseLib(m_progress.Atom);

            // Four attempts to open the bootloader are made, with 200 ms waits after each failure.
            // After the fourth failure the method returns without loading and without
            // re-detection.
            int tries = 4;
            while (!parseLib.openBootloader())
            {
                Module1.Sleep(200u);
                tries--;
                if (tries == 0)
                {
                    return;
                }
            }

            parseLib.loadHexfile(((CFwUpdateRequest)req).m_data);
            parseLib.closeBootloader();
            // Detection runs again so that m_firmware and the timing minimums reflect the new
            // firmware.
            PROGRAMMER_DETECTION(null);
        }
    }

    private void DEVICE_RESET(CRequest req)
    {
        CFrameReset cFrameReset = new CFrameReset();
        int answer = cFrameReset.onAnswer(m_pic.send_frame(cFrameReset, m_progress.Atom));
        m_pic.wait_frame(cFrameReset, m_progress.Atom);
        // A non-zero answer to the reset frame falls back to the driver's own device reset.
        if (answer != 0) m_pic.reset_device();
    }

    private void DEVICE_SEND_FRAME(CRequest req)
    {
        CFilter cFilter = req.Filter;
        int step = 0;
        int wrongUb = 0;
        if (cFilter is not null)
        {
            while (true)
            {
                if (m_ipc.isExit()) break;
                
                string text = cFilter.ToString();
                CProgress.CAtom atom = m_progress.Atom;
                if (atom is not null)
                {
                    atom.Text = text;
                    // The atom shows the filter's text and the step reached before it is sent, so
                    // a filter with Sleep 3 at step 1 is shown at 1 and the next one at 5.
                    atom.Step = (uint)step;
                }
                step++;
                ProgressEventHandler progress = Progress;
                if (progress is not null) progress(m_progress);
                
                int result = cFilter.onAnswer(m_pic.send_frame(cFilter, m_progress.Atom));
                m_pic.wait_frame(cFilter, m_progress.Atom);
                if (result != 0)
                {
                    // A wrong user band answer is tolerated once. On the second one the whole chain
                    // restarts from the first filter with the multi-choice flag added to every
                    // filter. The count keeps counting afterwards, so this restart happens only once.
                    if (result == CFilter.WRONG_UB_ERROR)
                    {
                        wrongUb++;
                        if (wrongUb == 2)
                        {
                            step = 0;
                            cFilter = req.Filter;
                            cFilter.addFlagForAll((uint)CFilter.FLAG.MULTI_CHOICE);
                            continue;
                        }
                    }
                    else if (!req.ContinueOnError())
                    {
                        // Only errors other than a wrong user band stop the chain, and only when
                        // ContinueOnError is false; with it set, the error is ignored.
                        req.ResultCode = result;
                        break;
                    }
                }
                // Adds the filter's Sleep to the step, giving the same total per filter as
                // count_frames.
                step += (int)cFilter.Sleep;
                cFilter = cFilter.Next;
                if (cFilter is null) break;
            }
        }
    }

    /// <summary>
    /// A full probe is given 256 progress steps and a fast probe 1000 by init_progress.
    /// </summary>
    private void DEVICE_PROBE(CRequest req, bool full) => req.Probe = m_version.probe(m_pic, m_progress.Atom, full);

    private void DEVICE_LOAD(CRequest req) => req.Probe = m_version.load(m_pic, m_progress.Atom);

    /// <summary>
    /// Creates or overwrites the named file with the dumped bytes, and writes nothing when the dump
    /// returns null.
    /// </summary>
    private void DEVICE_DUMP(CRequest req)
    {
        byte[] array = m_version.dump(m_pic, m_progress.Atom);
        if (array is not null)
        {
            using (BinaryWriter binaryWriter = new BinaryWriter(File.Open(req.Filename, FileMode.Create)))
                binaryWriter.Write(array);
        }
    }


    /// <summary>
    /// Holds a step and count and derives an integer percentage from them.
    /// </summary>
    public class ProgressBar
    {
        public string Text;
        public int Count;
        private int m_step;

        public ProgressBar(string text, int step, int count)
        {
            Text = text;
            Count = count;
            // Only the upper bound is enforced: the step never exceeds Count, but a negative step
            // is kept as given.
            m_step = Math.Min(step, count);
        }

        public int Step
        {
            get => m_step;
            // Setting Count later does not clamp a step that was stored earlier.
            set => m_step = Math.Min(value, Count);
        }

        public int Percent
        {
            get
            {
                int count = Count;
                // Integer division rounds down, so step 2 of 3 gives 66. A zero count gives 0
                // instead of dividing by zero.
                if (count != 0) return m_step * 100 / count;
                return 0;
            }
        }
    }
}
