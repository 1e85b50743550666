using MpUsbApi;
using System;
using System.Runtime.InteropServices;

/// <summary>
/// USB transport to the programmer box: one instance, a write pipe and a read pipe. Reads are
/// buffered, so callers can take a reply packet a few bytes at a time.
/// </summary>
public partial class CMicroChip
{
  public static string VID_PID = "vid_04d8&pid_fc5f";
  public static string BOOT_VID_PID = "vid_04d8&pid_fc5e";
  public static string PIPE = "\\MCHP_EP1";
  public static int PACKET_SIZE = 64;

  public unsafe CMicroChip ()
  {
    m_dll = null;
    m_api = null;
    m_count = 0U;
    m_instance = INVALID_INSTANCE;
    m_readHandle = (void*) new IntPtr (-1);
    m_writeHandle = (void*) new IntPtr (-1);
    m_readBuff = null;
    m_readSize = 0U;
  }

  private unsafe bool load ()
  {
    if (m_api == null)
    {
      if (m_dll == null)
        m_dll = Api.LoadLibrary ("mpusbapi.dll");
      if (m_dll != null)
        m_api = Api.Create (m_dll);
    }
    return m_api != null;
  }

  public unsafe bool init ()
  {
    close ();
    if (!load ())
      return false;
    if (m_readBuff == null)
      m_readBuff = (byte*) Marshal.AllocHGlobal (PACKET_SIZE);
    uint count = Api.GetDeviceCount (m_api, VID_PID);
    void* invalid = (void*) new IntPtr (-1);
    for (uint i = 0; i < count; ++i)
    {
      m_writeHandle = Api.Open (m_api, i, VID_PID, PIPE, Api.MP_WRITE);
      m_readHandle = Api.Open (m_api, i, VID_PID, PIPE, Api.MP_READ);
      if (m_writeHandle != invalid && m_readHandle != invalid)
      {
        m_instance = i;
        m_count = count;
        break;
      }
      close ();
    }
    if (isOpen ())
      purge ();
    return isOpen ();
  }

  public unsafe void close ()
  {
    void* invalid = (void*) new IntPtr (-1);
    if (m_api != null)
    {
      if (m_writeHandle != invalid)
        Api.Close (m_api, m_writeHandle);
      if (m_readHandle != invalid)
        Api.Close (m_api, m_readHandle);
    }
    m_writeHandle = invalid;
    m_readHandle = invalid;
    m_instance = INVALID_INSTANCE;
    m_count = 0U;
    m_readSize = 0U;
  }

  /// <summary>Version of the USB library, 0 when it can't be loaded.</summary>
  public unsafe uint version ()
  {
    return load () ? Api.GetDLLVersion (m_api) : 0U;
  }

  /// <summary>
  /// Copies up to len bytes of the pending packet, reading a new one when none is left.
  /// Returns the bytes copied, 0 on timeout.
  /// </summary>
  public unsafe int readTimeout (void* pData, uint len, uint timeoutMs)
  {
    if (!isOpen () || m_readBuff == null)
      return 0;
    if (m_readSize == 0U)
    {
      uint got;
      if (Api.Read (m_api, m_readHandle, m_readBuff, (uint) PACKET_SIZE, &got, timeoutMs) != Api.SUCCESS)
        return 0;
      m_readSize = got;
    }
    uint n = Math.Min (len, m_readSize);
    byte* dst = (byte*) pData;
    for (uint i = 0; i < n; ++i)
      dst[i] = m_readBuff[i];
    for (uint i = n; i < m_readSize; ++i)
      m_readBuff[i - n] = m_readBuff[i];
    m_readSize -= n;
    return (int) n;
  }

  /// <summary>Drops what is pending and every packet that arrives within the timeout.</summary>
  public unsafe void purgeTimeout (uint timeoutMs)
  {
    m_readSize = 0U;
    if (!isOpen () || m_readBuff == null)
      return;
    uint got;
    while (Api.Read (m_api, m_readHandle, m_readBuff, (uint) PACKET_SIZE, &got, timeoutMs) == Api.SUCCESS && got > 0U)
    {
    }
  }

  /// <summary>Writes one packet; returns the bytes sent, 0 on failure.</summary>
  public unsafe int write (void* pData, uint len)
  {
    if (!isOpen ())
      return 0;
    uint sent;
    if (Api.Write (m_api, m_writeHandle, (byte*) pData, len, &sent, 1000U) != Api.SUCCESS)
      return 0;
    return (int) sent;
  }

  /// <summary>Wraps a command: C5 5A N command… CHK.</summary>
  public static unsafe byte[] packet (byte[] command)
  {
    var packet = new byte[command.Length + 4];
    packet[0] = 0xC5;
    packet[1] = 0x5A;
    packet[2] = (byte) command.Length;
    command.CopyTo (packet, 3);
    fixed (byte* p = packet)
      packet[packet.Length - 1] = Module1.packetChecksum (p, (byte) (packet.Length - 1));
    return packet;
  }

  /// <summary>Sends a programmer command.</summary>
  public unsafe bool command (params byte[] command)
  {
    byte[] data = packet (command);
    fixed (byte* p = data)
      return write (p, (uint) data.Length) == data.Length;
  }

  /// <summary>Sends a programmer query and returns the data of its [len][data] answer, or null.</summary>
  public byte[] query (params byte[] command)
  {
    purge ();
    return this.command (command) ? receive () : null;
  }

  /// <summary>The data of the next [len][data] packet, waiting up to the read timeout.</summary>
  public unsafe byte[] receive ()
  {
    byte len;
    if (read (&len, 1U) != 1)
      return null;
    var data = new byte[len];
    fixed (byte* p = data)
      if (len > 0 && read (p, len) != len)
        return null;
    return data;
  }
}
