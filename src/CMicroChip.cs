using MpUsbApi;
using System;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;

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

  private unsafe void release ()
  {
    // The device is closed before its API object and library are freed, because close still goes
    // through them.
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
    // Reads wait up to 2000 ms.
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
    int num;
    // A handle of -1 is treated as not detected; any other value, including null, counts as
    // detected.
    if (!(m_writeHandle != (void*) new IntPtr (-1)))
      num = 0;
    else
      num = 1;
    int num1 = num;
    programmerInfo.detected = (uint) num1 > 0U;
    return programmerInfo;
  }

  [return: MarshalAs (UnmanagedType.U1)]
  public unsafe bool isOpen ()
  {
    int num;
    // The device counts as open only when a write handle exists and at least one device was
    // counted.
    if (m_writeHandle != null && m_count > 0U)
      num = 1;
    else
      num = 0;
    return (byte) num != 0;
  }

  protected virtual void Dispose ([MarshalAs (UnmanagedType.U1)] bool A_0)
  {
    if (A_0)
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
  private SemaphoreSlim m_consoleMonitor;
  private ushort m_firmware;
  private uint[] m_timings;
  private uint m_dsqTimeout;
  private uint m_totalDsq1GapTime;
  private uint m_totalDsq2GapTime;
  private bool m_progMode;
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
    Console = (CConsole) null;
  }

  private void cleanup ()
  {
  }

  [return: MarshalAs (UnmanagedType.U1)]
  public bool initDriver ()
  {
    return m_driver.init ();
  }

  public void closeDriver ([MarshalAs (UnmanagedType.U1)] bool full)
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
      // If the lock is not free within 200 ms, the new console is dropped and the old one stays.
      // Passing null installs a CTerminal.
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
    [return: MarshalAs (UnmanagedType.U1)]
    get
    {
      var numArray = read_voltages ();
      // Below 6 V on the first channel the unit counts as unpowered. It also reports powered when
      // no reading is available.
      if (numArray != null && numArray[0] < 6.0)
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

  [return: MarshalAs (UnmanagedType.U1)]
  public bool checkLNBPower ([MarshalAs (UnmanagedType.U1)] bool warning)
  {
    var numArray = read_voltages ();
    // Supply voltage must be at least 10 V before the LNB rail is checked. A short or missing
    // reading gives false.
    if (numArray != null && numArray.Length >= 3 && numArray[0] >= 10.0)
    {
      if (numArray[1] >= 10.0)
        return true;
      // The retry passes false, so a rail that stays low is tried only once.
      if (warning && send_cmd (CFG.CFG_SET_13V, true) == 0)
      {
        // The 3 s wait gives the 13 V rail time to settle before it is measured again.
        Module1.Sleep (3000U);
        return checkLNBPower (false);
      }
    }
    return false;
  }

  public void enterProgMode (uint gapTimeMs)
  {
    // burst_init runs before m_progMode is set, because it does nothing once programming mode is
    // active.
    burst_init ();
    timing_set (7930, gapTimeMs);
    read_firmware ();
    m_progMode = true;
  }

  public void leaveProgMode ()
  {
    // The flag is cleared first so that burst_term, which does nothing in programming mode, really
    // runs.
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
    // The loop is opened and the supply dropped to 0 V for 500 ms, so the unit power cycles before
    // 13 V and the loop return.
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
    int num1 = 0;
    var stopwatch = new Stopwatch ();
    int size1 = size;
    uint num2;
    if (progress != null)
      num2 = progress.Step;
    else
      num2 = 0U;
    var num3 = num2;
    stopwatch.Start ();
    // Firmware above 563 sends a length byte first. That byte becomes the read size and counts as
    // one byte received.
    if (m_firmware > 563 && m_driver.read (pBuffer, 1U) == 1)
    {
      size1 = (int) *pBuffer;
      ++pBuffer;
      num1 = 1;
    }
    do
    {
      num1 = m_driver.read (pBuffer, (uint) size1) + num1;
      // Reading stops at the first data or when timeoutSec is 0. Otherwise progress moves forward
      // by one step per elapsed second.
      if (num1 > 0 || timeoutSec == 0)
        break;
      var num4 = (int) (stopwatch.ElapsedMilliseconds / 1000L);
      if (progress != null)
        progress.Step = (uint) num4 + num3;
    }
    while (stopwatch.ElapsedMilliseconds / 1000L < timeoutSec);
    return num1;
  }

  /// <summary>Wait atomic</summary>
  public void wait_frame (CPic.Frame frame, CProgress.CAtom progress)
  {
    uint num1;
    if (progress != null)
      num1 = progress.Step;
    else
      num1 = 0U;
    var num2 = num1;
    uint num3 = 0;
    if (0U < frame.timeout)
    {
      do
      {
        Module1.Sleep (1000U);
        if (progress != null)
          progress.Step = num2 + num3 + 2U;
        ++num3;
      }
      while (num3 < frame.timeout);
    }
    frame.timeout = 0U;
  }

  [return: MarshalAs (UnmanagedType.U1)]
  public bool timing_set (int ms, uint gapTimeMs)
  {
    // m_timings holds the values to restore, and a second call replaces them with what is
    // currently set.
    if (m_timings != null)
      writeLog ("Overidding previous Timings !!!");
    var numArray = read_timings ();
    m_timings = numArray;
    if (numArray == null)
      return false;
    int num1 = numArray.Length;
    var timings = new uint[num1];
    int index = 0;
    if (0 < num1)
    {
      do
      {
        // Each timing is raised to at least gapTimeMs; slot 3 is then replaced with the requested
        // timeout.
        timings[index] = m_timings[index];
        if (timings[index] < gapTimeMs)
          timings[index] = gapTimeMs;
        ++index;
      }
      while (index < m_timings.Length);
    }
    timings[3] = (uint) ms;
    int num2 = ms;
    writeLog ("[Prog] Set timeout to " + num2.ToString ());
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
    // Ensures at least 40 ms pass between the start of burst_term and the return. If more has
    // already passed, there is no extra wait.
    uint num = (uint) stopwatch.ElapsedMilliseconds;
    if (num >= 0x28U)
      return;
    Module1.Sleep (40U - num);
  }

  public void setDsqTimeout ()
  {
    read_timings ();
    // The 250 ms timeout is applied only once; m_dsqTimeout records that it is in effect.
    if (m_dsqTimeout >= 250U || !timing_set (250, 4U))
      return;
    m_dsqTimeout = 250U;
  }

  private unsafe byte genDsqCommand (CPic.Frame frame, byte* xFrame)
  {
    byte num1 = 0;
    // The sleep value is scaled by 10 and truncated to a byte, then reduced by one when above 2.
    // For example, a sleep of 3 gives 29.
    byte num3 = (byte) ((uint) frame.sleep * 10U);
    byte* numPtr = xFrame + 3;
    byte num4 = (byte) frame.send.Length;
    byte num5;
    // Flag 8 asks for a reply, and flag 4 asks for a toggle, which is never set in programming
    // mode.
    if (frame.receive == 0)
      num5 = num1;
    else
      num5 = (byte) 8;
    byte num6 = num5;
    if (frame.toggle && !m_progMode)
      num6 |= (byte) 4;
    if (num3 > (byte) 2)
      --num3;
    *numPtr = (byte) 76;
    numPtr[1] = num6;
    numPtr[2] = (byte) 222;
    numPtr[3] = num3;
    byte num2 = 0;
    if (0U < (uint) num4)
    {
      byte* ptr = numPtr + 4;
      do
      {
        int index = (int) num2;
        ptr[index] = frame.send[index];
        ++num2;
      }
      while ((uint) num2 < (uint) num4);
    }
    // The payload length covers the 4 header bytes plus the data. The checksum follows a 3-byte
    // prefix, so 2 data bytes give a 10-byte frame.
    byte num7 = (byte) ((uint) num4 + 4U);
    *xFrame = (byte) 197;
    xFrame[1] = (byte) 90;
    xFrame[2] = num7;
    byte num8 = (byte) ((uint) num7 + 3U);
    xFrame[(int) num8] = Module1.packetChecksum (xFrame, num8);
    return (byte) ((uint) num8 + 1U);
  }

  private unsafe double readVoltage (byte* pBuffer)
  {
    // The 10-bit reading, low byte first, is scaled as value*6/1024 and then multiplied by 3.3 or
    // 5 depending on the firmware. For example, 512 becomes 3*3.3=9.9 V.
    double num = (double) ((int) pBuffer[1] << 8 | (int) *pBuffer) * 6.0 * (1.0 / 1024.0);
    var firmware = m_firmware;
    if (firmware > 512 && (firmware < 554 || firmware >= 557))
      num *= 3.3f;
    else
      num *= 5.0;
    return num;
  }

  private void writeLog (string msg)
  {
    // The log message is dropped if the console lock is not free within 500 ms.
    if (!m_consoleMonitor.Wait (500))
      return;
    var console = m_console;
    if (console != null)
      console.writeline (msg);
    m_consoleMonitor.Release ();
  }

  protected virtual void Dispose ([MarshalAs (UnmanagedType.U1)] bool A_0)
  {
    if (A_0)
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

    public Status (CPic.CFG _voltage, [MarshalAs (UnmanagedType.U1)] bool _22kHz, [MarshalAs (UnmanagedType.U1)] bool _loop)
    {
      btnFunction = CPic.BtnFunction.ON_THE_GO;
      autoStandbyMin = -2;
      // Only the 0V, 13V and 18V values are kept. Anything else, including INVALID through the
      // unsigned wrap, becomes INVALID.
      if ((uint) (_voltage - CPic.CFG.CFG_SET_0V) <= 2U)
        sta_voltage = _voltage;
      else
        sta_voltage = CPic.CFG.INVALID;
      sta_22kHz = _22kHz;
      sta_loop = _loop;
      voltages = (double[]) null;
    }

    public Status ([MarshalAs (UnmanagedType.U1)] bool _18V, [MarshalAs (UnmanagedType.U1)] bool _22kHz, [MarshalAs (UnmanagedType.U1)] bool _loop, double[] _voltages)
    {
      btnFunction = CPic.BtnFunction.ON_THE_GO;
      autoStandbyMin = -2;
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
      var str1 = "Voltage   : ";
      switch (sta_voltage)
      {
        case CFG.CFG_SET_0V:
          str1 += "0V";
          break;
        case CFG.CFG_SET_13V:
          str1 += "13V";
          break;
        case CFG.CFG_SET_18V:
          str1 += "18V";
          break;
        default:
          str1 += "?";
          break;
      }
      var str2 = !sta_22kHz ? str1 + "\n22 kHz    : OFF" : str1 + "\n22 kHz    : ON";
      var str3 = !sta_loop ? str2 + "\nLNB loop  : OFF" : str2 + "\nLNB loop  : ON";
      int index = 0;
      var voltages = this.voltages;
      if (voltages != null && 0 < voltages.Length)
      {
        do
        {
          double num = voltages[index];
          str3 = str3 + "\nvoltage[" + index + "]: " + num.ToString ("F2") + "V";
          ++index;
          voltages = this.voltages;
        }
        while (index < voltages.Length);
      }
      return str3;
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

    public virtual byte[] readLine ()
    {
      if (Length <= Position)
        return null;
      var numArray = read (1);
      var data = numArray != null ? read (numArray[0]) : null;
      if (data == null)
        return null;
      ++Position;
      var prog = m_progress;
      if (prog != null)
      {
        var atom = prog;
        var num = Position * 100;
        atom.Percent = (uint) (num / Length);
      }
      return data;
    }

    public virtual void close ()
    {
    }

    public void write (CPic.Frame[] data)
    {
      m_addr = 0;
      var data1 = new byte[1];
      // The frame count and each frame length are written as single bytes, so values above 255
      // wrap. A zero byte ends the list.
      data1[0] = (byte) data.Length;
      write (data1);
      int index = 0;
      if (0 < data.Length)
      {
        int num = 100;
        do
        {
          data1[0] = (byte) data[index].send.Length;
          write (data1);
          write (data[index].send);
          var prog = m_progress;
          if (prog != null)
            prog.Percent = (uint) (num / data.Length);
          ++index;
          num += 100;
        }
        while (index < data.Length);
      }
      data1[0] = (byte) 0;
      write (data1);
    }

    public byte[] readSerialNumber ()
    {
      // The serial number is 16 bytes at address 7176.
      m_addr = 7176;
      Position = 0;
      Length = 17;
      return read (16);
    }

    public void writeSerialNumber ()
    {
      var data = readSerialNumber ();
      if (data == null || data.Length != 16)
        return;
      m_addr = 7176;
      Position = 0;
      Length = 16;
      int index = 0;
      do
      {
        // The first 8 bytes become "ABCDEFGH"; the last 8 keep the values just read.
        data[index] = (byte) (65 + index);
        ++index;
      }
      while (index < 8);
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
