using System;

/// <summary>
/// Commands of the programmer box. Every command travels as one packet C5 5A N command… CHK
/// (CHK = 8-bit sum of the bytes before it, Module1.packetChecksum); every answer is one packet [len][data].
///   4C FLAGS DE SLEEP frame…  forward a DiSEqC frame (genDsqCommand); answered only with FLAGS bit 3
///   46                         firmware            -> lo hi
///   56                         voltages            -> (lo hi) x 3: DC in, LNB out, LNB loop
///   43 cfg                     CFG 1..7 (0/13/18 V, 22 kHz on/off, loop on/off)
///   54                         timings             -> t0 t1 t2 t3lo t3hi t4
///   74 t0 t1 t2 t3lo t3hi t4   write timings
///   53                         status              -> bits (0 18 V, 1 22 kHz, 2 loop), button, standby (FF off)
///   42 b / 41 s                button function / automatic standby in minutes
///   50                         ping                -> (empty)
///   52                         soft reset of the programmer
///   45 aH aL n / 57 aH aL d…   EEPROM read (n <= 60) -> data / EEPROM write (<= 56 bytes)
///   4E / 58                    sniffer on (bus frames then arrive as [len][frame]) / break
///   55                         jump to the USB bootloader
/// </summary>
public partial class CPic
{
  private const byte CMD_FIRMWARE = 0x46;
  private const byte CMD_VOLTAGES = 0x56;
  private const byte CMD_CONFIG = 0x43;
  private const byte CMD_READ_TIMINGS = 0x54;
  private const byte CMD_WRITE_TIMINGS = 0x74;
  private const byte CMD_STATUS = 0x53;
  private const byte CMD_BUTTON = 0x42;
  private const byte CMD_STANDBY = 0x41;
  private const byte CMD_PING = 0x50;
  private const byte CMD_RESET = 0x52;
  private const byte CMD_SNIFFER = 0x4E;
  private const byte CMD_BREAK = 0x58;
  private const byte CMD_BOOTLOADER = 0x55;
  private const int SEND_MAX = 56;
  private const int SEND_RETRIES = 3;

  /// <summary>
  /// Sends a frame to the device. Returns its answer without the programmer's length byte, an
  /// empty array when no answer is expected, and null when nothing came back.
  /// </summary>
  public unsafe byte[] send_frame (CPic.Frame frame, CProgress.CAtom progress)
  {
    if (m_stopped || !m_driver.isOpen () || frame.send.Length > SEND_MAX)
      return null;
    if (frame.init)
      burst_init ();
    frame.timeout = frame.sleep;
    byte* buffer = stackalloc byte[CMicroChip.PACKET_SIZE];
    byte* answer = stackalloc byte[257];
    byte[] result = null;
    int tries = frame.retry ? SEND_RETRIES : 1;
    for (int i = 0; i < tries && result == null && !m_stopped; ++i)
    {
      m_driver.purge ();
      byte length = genDsqCommand (frame, buffer);
      writeLog (">> " + CStringConverter.ToHex (frame.send) + " " + frame.name);
      if (m_driver.write (buffer, length) != length)
        break;
      if (frame.receive == 0)
      {
        result = new byte[0];
        break;
      }
      int got = receiveTimeout (answer, frame.receive, (int) frame.sleep, progress);
      int skip = m_firmware > 563 ? 1 : 0;
      if (got > skip)
      {
        result = new byte[got - skip];
        for (int k = 0; k < result.Length; ++k)
          result[k] = answer[k + skip];
      }
    }
    writeLog ("<< " + (result == null ? "no answer" : CStringConverter.ToHex (result)));
    if (frame.term)
      burst_term ();
    return result;
  }

  /// <summary>Sends a CFG command; 0 on success. With timing, waits the programmer's gap after it.</summary>
  public int send_cmd (CPic.CFG cfg, bool timing)
  {
    if (cfg <= CFG.INVALID || cfg > CFG.CFG_SET_LNB_LOOP_OFF)
      return -1;
    if (!m_driver.command (CMD_CONFIG, (byte) cfg))
      return -1;
    writeLog ("[PROG] " + cfg);
    if (timing)
    {
      var timings = read_timings ();
      if (timings != null)
        Module1.Sleep (timings[0]);
    }
    return 0;
  }

  public ushort read_firmware ()
  {
    var data = m_driver.query (CMD_FIRMWARE);
    if (data == null || data.Length != 2)
      return 0;
    m_firmware = (ushort) (data[0] | data[1] << 8);
    return m_firmware;
  }

  /// <summary>DC in, LNB out and LNB loop voltages (and a battery when reported), or null.</summary>
  public unsafe double[] read_voltages ()
  {
    var data = m_driver.query (CMD_VOLTAGES);
    if (data == null || data.Length < 6 || (data.Length & 1) != 0)
      return null;
    var voltages = new double[data.Length / 2];
    fixed (byte* p = data)
      for (int i = 0; i < voltages.Length; ++i)
        voltages[i] = readVoltage (p + 2 * i);
    return voltages;
  }

  public uint[] read_timings ()
  {
    var data = m_driver.query (CMD_READ_TIMINGS);
    if (data == null || data.Length != 6)
      return null;
    return new uint[] { data[0], data[1], data[2], (uint) (data[3] | data[4] << 8), data[5] };
  }

  public bool send_timings (uint[] timings)
  {
    if (timings == null || timings.Length != 5)
      return false;
    writeLog ("[PROG] Timings " + CStringConverter.JoinUInts (timings, timings.Length));
    return m_driver.command (CMD_WRITE_TIMINGS, (byte) timings[0], (byte) timings[1], (byte) timings[2],
                             (byte) timings[3], (byte) (timings[3] >> 8), (byte) timings[4]);
  }

  public CPic.Status read_status ()
  {
    var data = m_driver.query (CMD_STATUS);
    var voltages = read_voltages () ?? new double[3];
    if (data == null || data.Length != 3)
      return new Status (false, false, false, voltages);
    var status = new Status ((data[0] & 1) != 0, (data[0] & 2) != 0, (data[0] & 4) != 0, voltages);
    if (m_firmware > 512)
    {
      status.btnFunction = (BtnFunction) data[1];
      status.autoStandbyMin = data[2] == 0xFF ? -1 : data[2];
    }
    return status;
  }

  public void setButtonFunction (CPic.BtnFunction function)
  {
    if (m_firmware > 512)
      m_driver.command (CMD_BUTTON, (byte) function);
  }

  /// <summary>Minutes before standby, -1 for never; other values are ignored.</summary>
  public void setAutomaticStandby (int minutes)
  {
    if (m_firmware > 512 && minutes >= -1 && minutes <= 254)
      m_driver.command (CMD_STANDBY, (byte) minutes);
  }

  public void reset_programmer ()
  {
    m_driver.command (CMD_RESET);
  }

  /// <summary>Round trip that returns once the programmer has carried out the commands before it.</summary>
  public bool ping ()
  {
    return m_driver.query (CMD_PING) != null;
  }

  public void startSniffer ()
  {
    writeLog ("[SNIFF] Start");
    m_driver.command (CMD_SNIFFER);
  }

  /// <summary>Logs the bus frames that arrived, waiting at most the read timeout.</summary>
  public void readUSBBuffer ()
  {
    var frame = m_driver.receive ();
    if (frame != null && frame.Length > 0)
      writeLog ("[SNIFF] " + CStringConverter.ToHex (frame));
  }

  public void sendBreak ()
  {
    m_driver.command (CMD_BREAK);
    m_driver.purge ();
    writeLog ("[SNIFF] Stop");
  }

  /// <summary>Makes the programmer jump to its bootloader and lets go of it.</summary>
  public bool enterBootloader ()
  {
    bool sent = m_driver.command (CMD_BOOTLOADER);
    m_driver.close ();
    return sent;
  }

  /// <summary>Set once the worker stops the programmer.</summary>
  public bool Stopped
  {
    get { return m_stopped; }
  }

  /// <summary>Writes a line to the programmer's console.</summary>
  public void log (string text)
  {
    writeLog (text);
  }

  public partial class CEeprom
  {
    private const byte CMD_READ = 0x45;
    private const byte CMD_WRITE = 0x57;
    private const int READ_MAX = 60;
    private const int WRITE_MAX = 56;

    /// <summary>Opens the EEPROM on its frame list, whose first byte is the number of frames.</summary>
    public CEeprom (CMicroChip driver)
    {
      m_driver = driver;
      m_addr = 0;
      Position = 0;
      var count = read (1);
      Length = count != null ? count[0] : 0;
    }

    /// <summary>Reads len bytes at the current address; null on failure.</summary>
    public byte[] read (int len)
    {
      var data = new byte[len];
      for (int done = 0; done < len; )
      {
        int n = Math.Min (READ_MAX, len - done);
        var chunk = m_driver.query (CMD_READ, (byte) (m_addr >> 8), (byte) m_addr, (byte) n);
        if (chunk == null || chunk.Length != n)
          return null;
        chunk.CopyTo (data, done);
        done += n;
        m_addr += n;
      }
      return data;
    }

    /// <summary>Writes the bytes at the current address.</summary>
    public void write (byte[] data)
    {
      for (int done = 0; done < data.Length; )
      {
        int n = Math.Min (WRITE_MAX, data.Length - done);
        var command = new byte[n + 3];
        command[0] = CMD_WRITE;
        command[1] = (byte) (m_addr >> 8);
        command[2] = (byte) m_addr;
        Array.Copy (data, done, command, 3, n);
        if (!m_driver.command (command))
          return;
        done += n;
        m_addr += n;
      }
      m_driver.query (CMD_PING);
    }
  }
}
