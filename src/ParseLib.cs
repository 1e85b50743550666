using System;
using System.IO;

public class CSerialize
{
  public static byte[] serialize (uint @in)
  {
    byte[] bytes = new byte[4];
    // Stores the value least significant byte first, so 0x12345678 becomes 78 56 34 12.
    for (int index = 0; index < 4; ++index)
      bytes[index] = (byte) (@in >> (8 * index));
    return bytes;
  }

  /// <summary>
  /// Each char is cut to its low byte, so only characters up to U+00FF come through unchanged. The
  /// result has one byte per character, and an empty string gives an empty array.
  /// </summary>
  public static byte[] serialize (string @string)
  {
    byte[] bytes = new byte[@string.Length];
    for (int index = 0; index < @string.Length; ++index)
      bytes[index] = (byte) @string[index];
    return bytes;
  }

  public static int[] serialize (byte[] @in)
  {
    // Only whole groups of four bytes are used, so trailing bytes beyond a multiple of four are
    // dropped and fewer than four bytes give an empty array.
    int[] words = new int[@in.Length >> 2];
    for (int index = 0; index < words.Length; ++index)
    {
      // Each word is built little endian from its group of four bytes. For example, 78 56 34 12
      // becomes 0x12345678.
      int first = 4 * index;
      words[index] = @in[first + 3] << 24 | @in[first + 2] << 16 | @in[first + 1] << 8 | @in[first];
    }
    return words;
  }

  /// <summary>
  /// Reverses the byte order of one word, so 0x12345678 becomes 0x78563412. Applying it twice gives
  /// the original value back.
  /// </summary>
  public static int swap (int @in)
  {
    return (byte) @in << 24 | (byte) (@in >> 8) << 16 | (byte) (@in >> 16) << 8 | (byte) (@in >> 24);
  }

  /// <summary>
  /// The caller must supply at least length readable ints at the pointer. Nothing is checked, and a
  /// length of zero or less returns an empty array.
  /// </summary>
  public unsafe static int[] swap (int* @in, int length)
  {
    int[] words = new int[length];
    for (int index = 0; index < length; ++index)
      words[index] = swap (@in[index]);
    return words;
  }

  public static int[] swap (int[] @in)
  {
    int[] words = new int[@in.Length];
    for (int index = 0; index < @in.Length; ++index)
      words[index] = swap (@in[index]);
    return words;
  }
}

/// <summary>DLNB file parameters</summary>
public class DLNB
{
  private bool m_genTSFile;
  private bool m_genDLNFile;
  private byte m_oemid;
  private ushort m_pid;
  private byte m_hwid;
  private byte m_sid;
  private byte m_ubid;
  public ushort level;
  public OS os;
  public float signalLevel;

  /// <summary>
  /// Copies every field, so the new object does not share state with the source. The os field is
  /// copied by reference.
  /// </summary>
  public DLNB(DLNB other)
  {
    level = other.level;
    m_pid = other.m_pid;
    m_sid = other.m_sid;
    m_ubid = other.m_ubid;
    m_hwid = other.m_hwid;
    m_oemid = other.m_oemid;
    m_genDLNFile = other.m_genDLNFile;
    m_genTSFile = other.m_genTSFile;
    os = other.os;
    signalLevel = other.signalLevel;
  }

  public DLNB ()
  {
  }

  /// <summary>Generate TS Distribution file</summary>
  /// <remarks>When <b>true</b>, a TS Distribution file is generated in addition to the .DLN file. See UCII
  ///    Programming Interface section for more specifications.</remarks>
  [System.ComponentModel.DisplayName ("Generate TS file")]
  public bool genTSFile
  {
    get
    {
      return this.m_genTSFile;
    }
    set
    {
      this.m_genTSFile = value;
    }
  }

  /// <summary>Gnerate DLN raw file format</summary>
  /// <remarks>When <b>true</b>, a DLN file is generated in reception mode
  ///    format. See UCII Programming Interface section for more specifications.</remarks>
  [System.ComponentModel.DisplayName ("Generate Raw file")]
  public bool genDLNFile
  {
    get
    {
      return this.m_genDLNFile;
    }
    set
    {
      this.m_genDLNFile = value;
    }
  }

  /// <summary>OEM Identifier</summary>
  [System.ComponentModel.DisplayName ("OEM ID")]
  public byte oemid
  {
    get
    {
      return this.m_oemid;
    }
    set
    {
      this.m_oemid = value;
    }
  }

  /// <summary>Device Product Id</summary>
  [System.ComponentModel.DisplayName ("PID")]
  public ushort pid
  {
    get
    {
      return this.m_pid;
    }
    set
    {
      this.m_pid = value;
    }
  }

  /// <summary>Hardware Identifier</summary>
  [System.ComponentModel.DisplayName ("HWID")]
  public byte hwid
  {
    get
    {
      return this.m_hwid;
    }
    set
    {
      this.m_hwid = value;
    }
  }

  /// <summary>Session Identifier</summary>
  [System.ComponentModel.DisplayName ("Session ID")]
  public byte sid
  {
    get
    {
      return this.m_sid;
    }
    set
    {
      this.m_sid = value;
    }
  }

  /// <summary>Version Identifier</summary>
  [System.ComponentModel.DisplayName ("Version ID")]
  public byte ubid
  {
    get
    {
      return this.m_ubid;
    }
    set
    {
      this.m_ubid = value;
    }
  }
}

public class CfgFileData
{
  public byte[] data;
  public DLNB dlnb;
}

internal partial class ParseLib
{
  private CProgress.CAtom m_progress;
  private ProgressDelegate progressDelegate;

  public ParseLib (CProgress.CAtom prog)
  {
    m_progress = prog;
    progressDelegate = new ProgressDelegate (onProgress);
  }

  public unsafe bool openBootloader ()
  {
    // The handle from bootloaderHandle is passed straight to the bootloader calls, so all three methods act on
    // the same handle.
    return Module1.openBootloader (Module1.bootloaderHandle ());
  }

  public unsafe void closeBootloader ()
  {
    Module1.closeBootloader (Module1.bootloaderHandle ());
  }

  public unsafe ushort bootloaderVersion ()
  {
    return Module1.bootloaderVersion (Module1.bootloaderHandle ());
  }

  public void onProgress (int promil)
  {
    var atom = m_progress;
    if (atom == null)
      return;
    // The callback reports per mille and Percent takes percent, so a value of 555 shows as 55.
    // Integer division drops the remainder.
    atom.Percent = (uint) (promil / 10);
  }
}

public class CLoader : IDisposable
{
  private string m_file;

  public CLoader ()
  {
    // The path comes from configScratchFile and is kept for the lifetime of the loader. Dispose deletes it.
    m_file = Module1.configScratchFile ();
  }

  private void deleteFile ()
  {
    var file = m_file;
    if (file == null)
      return;
    File.Delete (file);
  }

  /// <summary>
  /// The configuration text is first written to the loader's own file, because parseFile only reads
  /// from a path. Each call overwrites the previous contents.
  /// </summary>
  public byte[] load_db (string cfg)
  {
    if (m_file == null || cfg == null)
      return null;
    var writer = new StreamWriter (m_file);
    writer.Write (cfg);
    writer.Close ();
    var file = m_file;

    CfgFileData data;
    // A new CfgFileData is only created when there is a file to parse. A parse failure gives null,
    // not partial data.
    if (file != null && ParseLib.parseFile (file, (data = new CfgFileData ())))
      return data.data;

    return null;
  }

  public CfgFileData load_txt (string filename)
  {
    if (filename == null)
      return null;
    var data = new CfgFileData ();
    if (ParseLib.parseFile (filename, data))
      return data;
    return null;
  }

  public byte[] load_bin (string filename)
  {
    if (filename == null)
      return null;
    var binaryFile = new CBinaryFile (filename);
    var numArray = binaryFile.read ();
    binaryFile.close ();
    return numArray;
  }

  public byte[] load_dsq (string filename)
  {
    return CRequestParser.Config (CProbeFilter.load (filename));
  }

  /// <summary>
  /// The temporary file is deleted only on an explicit Dispose. There is no finalizer, so an
  /// undisposed loader leaves the file behind.
  /// </summary>
  protected virtual void Dispose (bool disposing)
  {
    if (disposing)
    {
      this.deleteFile ();
    }
  }

  public void Dispose ()
  {
    this.Dispose (true);
    System.GC.SuppressFinalize (this);
  }
}
