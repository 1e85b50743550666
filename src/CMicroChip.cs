/*
 * Drives a USB device through a native driver: it switches supply voltages and a loop setting,
 * reads voltages, builds framed commands with a checksum and receives replies within timeouts.
 * CMicroChip holds the loaded library, the API object, the read and write handles and a read
 * buffer, and release frees them. CPic owns one CMicroChip, and it logs through a replaceable
 * console guarded by a one-slot semaphore. enterProgMode and leaveProgMode bracket a programming
 * session, saving the device timings and then restoring them. CEeprom stores length-prefixed frame
 * records and a serial number at fixed addresses.
 */
using MpUsbApi;
using System;
using System.Diagnostics;
using System.Threading;

public partial class CMicroChip : IDisposable
{
  public static uint INVALID_INSTANCE = 0xFFFFFFFF;
  private unsafe HINSTANCE__* m_dll;
  private unsafe mpUsbApiDll* m_api;
  private uint m_count;
  private uint m_instance;
  private unsafe void* m_readHandle;
  private unsafe void* m_writeHandle;
  private unsafe byte* m_readBuff;
  private uint m_readSize;

  /// <summary>
  /// Handles are closed first, then the API object is deleted before the library is freed. The read
  /// buffer is always passed to freeBuffer, and the device notification is unregistered only when
  /// one is set.
  /// </summary>
  private unsafe void release ()
  {
    close ();
    var hinstance = m_dll;
    var api = m_api;
    if (api != null)
      Module1.delete (api);
    if (hinstance != null)
      Module1.FreeLibrary (hinstance);
    Module1.freeBuffer (m_readBuff);
    if (Module1.deviceNotification == null)
      return;
    Module1.UnregisterDeviceNotification (Module1.deviceNotification);
  }

  public unsafe int read (void* pData, uint len)
  {
    return readTimeout (pData, len, 2000U);
  }

  public void purge ()
  {
    purgeTimeout (150U);
  }

  public unsafe ProgrammerInfo getInfo ()
  {
    var programmerInfo = new ProgrammerInfo ();
    programmerInfo.count = m_count;
    programmerInfo.usbInstance = m_instance;
    // Compares against handle value -1, which Win32 uses for an invalid handle, whereas isOpen
    // tests for null and a nonzero count.
    programmerInfo.detected = m_writeHandle != (void*) new IntPtr (-1);
    return programmerInfo;
  }

  public unsafe bool isOpen ()
  {
    return m_writeHandle != null && m_count > 0U;
  }

  /// <summary>
  /// Native resources are released only on the disposing path, that is through Dispose().
  /// </summary>
  protected virtual void Dispose (bool disposing)
  {
    if (disposing)
    {
      this.release ();
    }
  }

  public void Dispose ()
  {
    this.Dispose (true);
    System.GC.SuppressFinalize (this);
  }
}

public class CTerminal : CConsole
{
  public virtual void write (string str)
  {
    Console.Write (str);
  }

  public virtual void writeline (string str)
  {
    Console.WriteLine (str);
  }

  public virtual void clear ()
  {
    Console.Clear ();
  }

  public virtual void disconnect ()
  {
  }
}

public partial class CPic : IDisposable
{
  private CMicroChip m_driver;
  private CConsole m_console;
  /// <summary>
  /// A single slot shared by the Console setter and writeLog, so a console swap and a log write
  /// never overlap.
  /// </summary>
  private SemaphoreSlim m_consoleMonitor;
  private ushort m_firmware;
  /// <summary>
  /// Holds the timings read by timing_set so that timing_restore can send them back. A non-null
  /// value means an override is active.
  /// </summary>
  private uint[] m_timings;
  private uint m_dsqTimeout;
  private uint m_totalDsq1GapTime;
  private uint m_totalDsq2GapTime;
  private bool m_progMode;
  /// <summary>
  /// Volatile so that a stop() call from another thread is seen by readers of the flag.
  /// </summary>
  private volatile bool m_stopped;

  public CPic ()
  {
    m_driver = new CMicroChip ();
    m_firmware = (ushort) 0;
    m_totalDsq1GapTime = 8U;
    m_totalDsq2GapTime = 8U;
    m_progMode = false;
    m_stopped = false;
    m_consoleMonitor = new SemaphoreSlim (1, 1);
    // Goes through the setter, which installs a CTerminal when given null.
    Console = (CConsole) null;
  }

  private void cleanup ()
  {
  }

  public bool initDriver ()
  {
    return m_driver.init ();
  }

  public void closeDriver (bool full)
  {
    m_driver.close ();
    if (!full)
      return;
    m_driver.Dispose ();
  }

  public void stop ()
  {
    m_stopped = true;
  }

  public uint Dll
  {
    get
    {
      return m_driver.version ();
    }
  }

  public CConsole Console
  {
    set
    {
      // If the slot is not obtained within 200 ms, the new console is dropped and the previous one
      // stays.
      if (!m_consoleMonitor.Wait (200))
      {
        System.Console.WriteLine ("dupa!!!!");
      }
      else
      {
        m_console = value == null ? new CTerminal () : value;
        m_consoleMonitor.Release ();
      }
    }
  }

  public bool DevicePowered
  {
    get
    {
      var voltages = read_voltages ();
      // Only a successful read with a first voltage below 6.0 counts as unpowered. A failed read
      // (null) reports powered.
      if (voltages != null && voltages[0] < 6.0)
        return false;
      return true;
    }
  }

  public CEeprom Eeprom
  {
    get
    {
      return new CEeprom (m_driver);
    }
  }

  /// <summary>
  /// Needs at least three voltages with the first at 10.0 or more, and then power is present when
  /// the second is also 10.0 or more. Otherwise, with warning set, it sends CFG_SET_13V, treats a 0
  /// reply as success, waits 3000 ms and checks once more with warning false, so it recurses at
  /// most one level. For example, {12.0, 0.5, 3.1} triggers one 13V attempt.
  /// </summary>
  public bool checkLNBPower (bool warning)
  {
    var voltages = read_voltages ();
    if (voltages != null && voltages.Length >= 3 && voltages[0] >= 10.0)
    {
      if (voltages[1] >= 10.0)
        return true;
      if (warning && send_cmd (CFG.CFG_SET_13V, true) == 0)
      {
        Module1.Sleep (3000U);
        return checkLNBPower (false);
      }
    }
    return false;
  }

  /// <summary>
  /// burst_init must run before m_progMode is set, because it returns early once the flag is true.
  /// timing_set then puts 7930 into timing slot 3.
  /// </summary>
  public void enterProgMode (uint gapTimeMs)
  {
    burst_init ();
    timing_set (7930, gapTimeMs);
    read_firmware ();
    m_progMode = true;
  }

  public void leaveProgMode ()
  {
    // The flag is cleared first so that burst_term is not skipped.
    m_progMode = false;
    timing_restore ();
    burst_term ();
  }

  public ProgrammerInfo getInfo ()
  {
    var info = m_driver.getInfo ();
    if (info != null && info.detected)
      info.firmware = read_firmware ();
    return info;
  }

  public void reset_device ()
  {
    // Turns the loop off and drops to 0V, pauses 500 ms, then restores 13V and turns the loop back
    // on.
    send_cmd (CFG.CFG_SET_LNB_LOOP_OFF, false);
    send_cmd (CFG.CFG_SET_0V, false);
    Module1.Sleep (500U);
    send_cmd (CFG.CFG_SET_13V, false);
    send_cmd (CFG.CFG_SET_LNB_LOOP_ON, false);
  }

  public byte[] send_frame (CPic.Frame frame)
  {
    return send_frame (frame, (CProgress.CAtom) null);
  }

  public unsafe int receiveTimeout (byte* pBuffer, int size, int timeoutSec, CProgress.CAtom progress)
  {
    int received = 0;
    var stopwatch = new Stopwatch ();
    uint firstStep = progress != null ? progress.Step : 0U;
    stopwatch.Start ();
    // With m_firmware above 563, a one-byte read comes first. If it succeeds, that byte replaces
    // size, the pointer moves past it and it counts toward received. For example, a first byte of
    // 5 limits the next read to 5 bytes.
    if (m_firmware > 563 && m_driver.read (pBuffer, 1U) == 1)
    {
      size = *pBuffer;
      ++pBuffer;
      received = 1;
    }
    do
    {
      received += m_driver.read (pBuffer, (uint) size);
      // Stops as soon as any byte has arrived, the length byte included, so a length-prefixed
      // reply gets exactly one payload read. A timeoutSec of 0 also means a single attempt.
      if (received > 0 || timeoutSec == 0)
        break;
      if (progress != null)
        progress.Step = (uint) (stopwatch.ElapsedMilliseconds / 1000L) + firstStep;
    }
    while (stopwatch.ElapsedMilliseconds / 1000L < timeoutSec);
    return received;
  }

  /// <summary>Wait atomic</summary>
  public void wait_frame (CPic.Frame frame, CProgress.CAtom progress)
  {
    uint firstStep = progress != null ? progress.Step : 0U;
    // Sleeps frame.timeout whole seconds and sets progress to firstStep + second + 2. For example,
    // firstStep 10 and timeout 3 give steps 12, 13 and 14. Zeroing timeout makes a repeated call
    // return at once.
    for (uint second = 0; second < frame.timeout; ++second)
    {
      Module1.Sleep (1000U);
      if (progress != null)
        progress.Step = firstStep + second + 2U;
    }
    frame.timeout = 0U;
  }

  /// <summary>
  /// Saves the current timings and sends a copy in which each entry is raised to at least gapTimeMs
  /// and slot 3 is set to ms, so at least four entries are needed. For example, {2,10,5,100} with
  /// gap 8 and ms 250 sends {8,10,8,250}. Returns false when the read fails.
  /// </summary>
  public bool timing_set (int ms, uint gapTimeMs)
  {
    if (m_timings != null)
      writeLog ("Overidding previous Timings !!!");
    m_timings = read_timings ();
    if (m_timings == null)
      return false;
    var timings = new uint[m_timings.Length];
    for (int index = 0; index < m_timings.Length; ++index)
    {
      timings[index] = m_timings[index];
      if (timings[index] < gapTimeMs)
        timings[index] = gapTimeMs;
    }
    timings[3] = (uint) ms;
    writeLog ("[Prog] Set timeout to " + ms);
    send_timings (timings);
    return true;
  }

  public void timing_restore ()
  {
    var timings = m_timings;
    if (timings != null)
      send_timings (timings);
    m_timings = null;
  }

  /// <summary>
  /// Does nothing in prog mode, so frames within a session keep 18V and the loop off.
  /// </summary>
  public void burst_init ()
  {
    if (m_progMode)
      return;
    this.writeLog ("[PROG] Burst init");
    this.send_cmd (CFG.CFG_SET_18V, false);
    this.send_cmd (CFG.CFG_SET_LNB_LOOP_OFF, false);
  }

  public void burst_term ()
  {
    if (m_progMode)
      return;
    var stopwatch = new Stopwatch ();
    stopwatch.Start ();
    send_cmd (CFG.CFG_SET_LNB_LOOP_ON, false);
    send_cmd (CFG.CFG_SET_13V, false);
    writeLog ("[PROG] Burst term");
    ping ();
    stopwatch.Stop ();
    // Ensures at least 40 ms from the start of termination. If the commands and ping took 15 ms,
    // it sleeps 25 ms.
    uint elapsed = (uint) stopwatch.ElapsedMilliseconds;
    if (elapsed >= 40U)
      return;
    Module1.Sleep (40U - elapsed);
  }

  public void setDsqTimeout ()
  {
    read_timings ();
    // m_dsqTimeout is recorded as 250 only when it was below 250 and timing_set succeeded.
    if (m_dsqTimeout >= 250U || !timing_set (250, 4U))
      return;
    m_dsqTimeout = 250U;
  }

  /// <summary>
  /// Layout: C5 5A payload, then 4C flags DE sleep, then the send bytes, then a checksum over
  /// everything before it. With 2 send bytes the payload is 6, the checksum sits at index 9 and the
  /// call returns 10, so xFrame needs send length + 8 bytes. Flag 8 marks an expected reply, and
  /// flag 4 marks toggle outside prog mode. The sleep is frame.sleep*10 truncated to a byte, then
  /// reduced by one when above 2, so 5 becomes 49.
  /// </summary>
  private unsafe byte genDsqCommand (CPic.Frame frame, byte* xFrame)
  {
    byte sleep = (byte) (frame.sleep * 10U);
    byte* command = xFrame + 3;
    byte length = (byte) frame.send.Length;
    byte flags = frame.receive == 0 ? (byte) 0 : (byte) 8;
    if (frame.toggle && !m_progMode)
      flags |= 4;
    if (sleep > 2)
      --sleep;
    command[0] = 0x4C;
    command[1] = flags;
    command[2] = 0xDE;
    command[3] = sleep;
    for (int index = 0; index < length; ++index)
      command[4 + index] = frame.send[index];
    byte payload = (byte) (length + 4);
    xFrame[0] = 0xC5;
    xFrame[1] = 0x5A;
    xFrame[2] = payload;
    byte end = (byte) (payload + 3);
    xFrame[end] = Module1.packetChecksum (xFrame, end);
    return (byte) (end + 1);
  }

  private unsafe double readVoltage (byte* pBuffer)
  {
    // The raw little-endian value is scaled by 6/1024, then by 3.3 for firmware 513–553 or 557 and
    // above, otherwise by 5.0. For example, raw 512 gives 3.0*3.3 ≈ 9.9. 3.3f is a
    // single-precision literal.
    double voltage = (pBuffer[1] << 8 | pBuffer[0]) * 6.0 * (1.0 / 1024.0);
    if (m_firmware > 512 && (m_firmware < 554 || m_firmware >= 557))
      voltage *= 3.3f;
    else
      voltage *= 5.0;
    return voltage;
  }

  private void writeLog (string msg)
  {
    // The message is dropped if the slot is not obtained within 500 ms.
    if (!m_consoleMonitor.Wait (500))
      return;
    var console = m_console;
    if (console != null)
      console.writeline (msg);
    m_consoleMonitor.Release ();
  }

  protected virtual void Dispose (bool disposing)
  {
    if (disposing)
    {
      this.cleanup ();
    }
  }

  public void Dispose ()
  {
    this.Dispose (true);
    System.GC.SuppressFinalize (this);
  }

  public class Status
  {
    public CPic.CFG sta_voltage;
    public bool sta_22kHz;
    public bool sta_loop;
    public double[] voltages;
    public CPic.BtnFunction btnFunction;
    public int autoStandbyMin;

    public Status (CPic.CFG _voltage, bool _22kHz, bool _loop)
    {
      btnFunction = CPic.BtnFunction.ON_THE_GO;
      autoStandbyMin = -2;
      // The unsigned subtraction sends INVALID to a large value, so only CFG_SET_0V through
      // CFG_SET_18V are kept. Anything else becomes INVALID.
      if ((uint) (_voltage - CPic.CFG.CFG_SET_0V) <= 2U)
        sta_voltage = _voltage;
      else
        sta_voltage = CPic.CFG.INVALID;
      sta_22kHz = _22kHz;
      sta_loop = _loop;
      voltages = (double[]) null;
    }

    public Status (bool _18V, bool _22kHz, bool _loop, double[] _voltages)
    {
      btnFunction = CPic.BtnFunction.ON_THE_GO;
      autoStandbyMin = -2;
      // The 18V flag wins. Otherwise a second voltage below 11.0 means 0V, and this needs at least
      // two entries when voltages is not null.
      if (_18V)
        sta_voltage = CPic.CFG.CFG_SET_18V;
      else if (_voltages != null && _voltages[1] < 11.0)
        sta_voltage = CPic.CFG.CFG_SET_0V;
      else
        sta_voltage = CPic.CFG.CFG_SET_13V;
      sta_22kHz = _22kHz;
      sta_loop = _loop;
      voltages = _voltages;
    }

    public override string ToString ()
    {
      var text = "Voltage   : ";
      switch (sta_voltage)
      {
        case CFG.CFG_SET_0V:
          text += "0V";
          break;
        case CFG.CFG_SET_13V:
          text += "13V";
          break;
        case CFG.CFG_SET_18V:
          text += "18V";
          break;
        default:
          text += "?";
          break;
      }
      text += sta_22kHz ? "\n22 kHz    : ON" : "\n22 kHz    : OFF";
      text += sta_loop ? "\nLNB loop  : ON" : "\nLNB loop  : OFF";
      if (voltages != null)
        for (int index = 0; index < voltages.Length; ++index)
          text += "\nvoltage[" + index + "]: " + voltages[index].ToString ("F2") + "V";
      return text;
    }
  }

  public class Frame
  {
    public string name;
    public byte[] send;
    public int receive;
    public bool init;
    public bool term;
    public bool toggle;
    public bool retry;
    public uint sleep;
    public uint timeout;

    public Frame (int send, int receive)
    {
      this.name = "";
      this.send = new byte[send];
      this.receive = receive;
      this.init = false;
      this.term = false;
      this.toggle = true;
      this.retry = true;
      this.sleep = 0U;
      this.timeout = 0U;
    }
  }

  public partial class CEeprom : IFile
  {
    public static int NB_FRAMES_MAX = 256;
    public static int SIZE = 32768;
    private CProgress.CAtom m_progress;
    private int m_position;
    private int m_length;
    private CMicroChip m_driver;
    private int m_addr;

    public CProgress.CAtom Progress
    {
      get
      {
        return m_progress;
      }
      set
      {
        m_progress = value;
      }
    }

    public virtual int Position
    {
      get
      {
        return m_position;
      }
      set
      {
        m_position = value;
      }
    }

    public virtual int Length
    {
      get
      {
        return m_length;
      }
      set
      {
        m_length = value;
      }
    }

    public virtual byte[] read ()
    {
      return null;
    }

    /// <summary>
    /// Reads a length byte and then that many bytes. Position counts records, not bytes. For
    /// example, with Length 17 and Position becoming 5, Percent is 500/17 = 29.
    /// </summary>
    public virtual byte[] readLine ()
    {
      if (Length <= Position)
        return null;
      var length = read (1);
      var data = length != null ? read (length[0]) : null;
      if (data == null)
        return null;
      ++Position;
      if (m_progress != null)
        m_progress.Percent = (uint) (Position * 100 / Length);
      return data;
    }

    public virtual void close ()
    {
    }

    /// <summary>
    /// Writes from address 0: a frame count byte, then a length byte and the bytes of each frame,
    /// then a 0 terminator. With three frames, Percent goes 33, 66, 100.
    /// </summary>
    public void write (CPic.Frame[] data)
    {
      m_addr = 0;
      var length = new byte[1];
      length[0] = (byte) data.Length;
      write (length);
      for (int index = 0; index < data.Length; ++index)
      {
        length[0] = (byte) data[index].send.Length;
        write (length);
        write (data[index].send);
        if (m_progress != null)
          m_progress.Percent = (uint) (100 * (index + 1) / data.Length);
      }
      length[0] = 0;
      write (length);
    }

    public byte[] readSerialNumber ()
    {
      // The serial number is read as 16 bytes at address 7176.
      m_addr = 7176;
      Position = 0;
      Length = 17;
      return read (16);
    }

    /// <summary>
    /// Rewrites the serial only when 16 bytes were read, replacing the first 8 with 'A' to 'H',
    /// keeping the last 8 and writing them back to the same address.
    /// </summary>
    public void writeSerialNumber ()
    {
      var data = readSerialNumber ();
      if (data == null || data.Length != 16)
        return;
      m_addr = 7176;
      Position = 0;
      Length = 16;
      for (int index = 0; index < 8; ++index)
        data[index] = (byte) ('A' + index);
      write (data);
    }
  }

  public enum CFG
  {
    INVALID,
    CFG_SET_0V,
    CFG_SET_13V,
    CFG_SET_18V,
    CFG_SET_22kHz_ON,
    CFG_SET_22kHz_OFF,
    CFG_SET_LNB_LOOP_ON,
    CFG_SET_LNB_LOOP_OFF,
  }

  public enum BtnFunction
  {
    ON_THE_GO,
    SCAN_SWITCH,
  }
}
