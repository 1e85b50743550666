/*
 * Provides byte-buffer helpers, a run-length codec, PIN-carrying frame variants and a flash sector
 * model used for NVRAM updates. CMemory builds a per-OS map of 4 KiB sectors, each tagged with its
 * block's type and an ID shared by all sectors of that block. accept(CRequest) replays a request
 * chain into a temporary map and checks each batch of writes against that layout. The PIN frame
 * classes extend a base frame by one byte and parse by stripping it, undoing the header adjustment
 * and delegating to the base parser.
 */
using System;

// NVRAM DATABASE

public class CByteArray
{

  private byte[] m_data;

  /// <summary>
  /// Returns a copy of length bytes starting at index, or null when length is negative or the range
  /// runs past the end of data.
  /// </summary>
  public static byte[] Sub(byte[] data, int index, int length)
  {
    if (length < 0 || data.Length < index + length)
      return null;
    else {
      byte[] r = new byte[length];
      for (int i = 0; i < length; i++)
        r[i] = data[i + index];
      return r;
    }
  }

  public static byte[] Sub(byte[] data, int index)
  {
    return Sub(data, index, data.Length - index);
  }

  public int Length
  {
    get
    {
      return m_data.Length;
    }
  }

  /// <summary>
  /// Copies all of src into dst at index and returns the number of bytes written, so a caller can
  /// advance its write position.
  /// </summary>
  public static int Copy(byte[] src, byte[] dst, int index) {
    src.CopyTo(dst, index);
    return src.Length;
  }

  public CByteArray(int size)
  {
    m_data = new byte[size];
  }

  /// <summary>
  /// Hands out the internal array itself; PushBack replaces it through Array.Resize, so an array
  /// obtained earlier does not see later appends.
  /// </summary>
  public static implicit operator byte[](CByteArray data)
  {
    return data.m_data;
  }

  /// <summary>
  /// Returns the offset where the appended bytes start, which is the length before growing.
  /// </summary>
  public int PushBack(byte[] obj) {
    int index = m_data.Length;
    Array.Resize(ref m_data, obj.Length + index);
    for (int i = 0; i < obj.Length; i++) {
      m_data[i + index] = obj[i];
    }
    return index;
  }

  public int PushBack(byte[] obj, int offset, int count) {
    int index = m_data.Length;
    Array.Resize(ref m_data, count + index);
    Array.Copy(obj, offset, m_data, index, count);
    return index;
  }

  public int PushBack(byte obj) {
    int index = m_data.Length;
    Array.Resize(ref m_data, 1 + index);
    m_data[index] = obj;
    return index;
  }

}

/// <summary>
/// In this format, a byte equal to the previous literal is followed by a count of extra copies, so
/// 7,7,7,7,5 encodes as 7,7,2,5.
/// </summary>
public class CRle {

  public static byte[] decode(byte[] data) {
    // The first pass only measures the output length and the second fills it. Both passes stop
    // right after a literal that ends the input, since no count byte follows it.
    int read = 0;
    int write = 0;
    int r;
    int prev = -1;
    int l = data.Length;

    for (; read < l;) {
      r = data[read];
      ++read;
      ++write;
      if (read == l) break;
      // prev is left unchanged after a count, so a further equal byte is another literal carrying
      // its own count, matching how encode splits runs too long for one count byte.
      if (r == prev) {
        write += data[read];
        ++read;
      }
      else prev = r;
    }

    byte[] bffr = new byte[write];
    read = 0; write = 0;

    for (prev = -1; read < l; ) {
      r = data[read];
      ++read; 
      byte b = (byte)r;
      bffr[write] = b;
      ++write;
      if (read == data.Length) break;
      if (r == prev) {
        byte n = data[read];
        ++read;
        for (; n != 0; --n) {
          bffr[write] = b;
          ++write;
        }
      }
      else prev = r;
    }
    return bffr;
  }

  /// <summary>
  /// Returns null as soon as the output would reach the input length, so a result comes back only
  /// when it is strictly shorter. An empty input gives an empty array.
  /// </summary>
  public static byte[] encode(byte[] data) {
    int size = data.Length;
    byte[] bffr = new byte[size];
    int w = -1;
    int r, cur; cur = r = 0;
    for (; r < size; ) {
      if (cur >= size) return null;
      int k = data[r];
      ++r;
      bffr[cur] = (byte)k;
      ++cur;
      if (cur >= data.Length) return null;
      if (k == w) {
        int encode = 0;
        int n;
        for (n = 0; r < size; ) {
          k = data[r];
          ++r;
          if (k != w) {
            encode = 1;
            break;
          }
          else {
            ++n;
            // A count byte holds at most 255; w still equals the run byte afterwards, so the next
            // equal byte starts another literal-plus-count pair.
            if (n == 255) break;
          }
        }
        bffr[cur] = (byte)n; ++cur;
        // When the run ended on a different byte, that byte is written as a literal at once and
        // becomes the new w.
        if (encode==1) {
          if (cur >= size) return null;
          bffr[cur] = (byte)k;
          ++cur;
        }
        w = k;
      }
      else w = k;
    }
    Array.Resize(ref bffr, cur);
    return bffr;
  }
}

class CFramePowerOffIIPin : CFramePowerOffII
{
  public CFramePowerOffIIPin(int ub, int pin)
    : base(ub)
  {
    // Appends one byte to the base frame, raises send[0] by one to match, and stores the pin at
    // send[4].
    Array.Resize(ref m_frame.send, m_frame.send.Length + 1);
    m_frame.send[0] += 1;
    m_name += " (PIN)";
    m_frame.send[4] = (byte)pin;
  }

  [System.ComponentModel.Category("Properties")]
  public int Pin
  {
    get
    {
      return m_frame.send[4];
    }
    set
    {
      m_frame.send[4] = (byte)value;
    }
  }

  public new static CFramePowerOffIIPin fromArray(byte[] data)
  {
    byte[] ubffr = CByteArray.Sub(data, 0, data.Length - 1);
    // Sub returns null when data is empty.
    if (ubffr == null || ubffr.Length == 0) return null;
    // Adding 255 to a byte wraps around, so this subtracts 1 and undoes the constructor's send[0]
    // increment (0x06 becomes 0x05) before the base parser checks the shortened frame.
    ubffr[0] += 255;
    if (CFramePowerOffII.fromArray(ubffr) == null) return null;
    CFramePowerOffIIPin f = new CFramePowerOffIIPin(0, 0);
    // The base parse only validates the frame; a fresh instance then probes the full data and is
    // returned only on success.
    return f.probe(data, 1, 1) ? f : null;
  }
}

class CFrameSwitchOnCwCenterIIPin : CFrameSwitchOnCwCenterII
{
  public CFrameSwitchOnCwCenterIIPin(int ub, int pin)
    : base(ub)
  {
    Array.Resize(ref m_frame.send, m_frame.send.Length + 1);
    m_frame.send[0] += 1;
    m_name += " (PIN)";
    m_frame.send[4] = (byte)pin;
  }

  [System.ComponentModel.Category("Properties")]
  public int Pin
  {
    get
    {
      return m_frame.send[4];
    }
    set
    {
      m_frame.send[4] = (byte)value;
    }
  }

  public new static CFrameSwitchOnCwCenterIIPin fromArray(byte[] data)
  {
    byte[] ubffr = CByteArray.Sub(data, 0, data.Length - 1);
    if (ubffr == null || ubffr.Length == 0) return null;
    ubffr[0] += 255;
    // Same stripping and check as CFramePowerOffIIPin.fromArray, using this class's base parser.
    if (CFrameSwitchOnCwCenterII.fromArray(ubffr) == null) return null;
    CFrameSwitchOnCwCenterIIPin f = new CFrameSwitchOnCwCenterIIPin(0, 0);
    return f.probe(data, 1, 1) ? f : null;
  }
}

class CFrameSwitchOnCwCenter20MHZIIPin : CFrameSwitchOnCwCenter20MHZII
{
  public CFrameSwitchOnCwCenter20MHZIIPin(int ub, int pin)
    : base(ub)
  {
    Array.Resize(ref m_frame.send, m_frame.send.Length + 1);
    m_frame.send[0] += 1;
    m_name += " (PIN)";
    m_frame.send[4] = (byte)pin;
  }

  [System.ComponentModel.Category("Properties")]
  public int Pin
  {
    get
    {
      return m_frame.send[4];
    }
    set
    {
      m_frame.send[4] = (byte)value;
    }
  }

  public new static CFrameSwitchOnCwCenter20MHZIIPin fromArray(byte[] data)
  {
    byte[] ubffr = CByteArray.Sub(data, 0, data.Length - 1);
    if (ubffr == null || ubffr.Length == 0) return null;
    ubffr[0] += 255;
    if (CFrameSwitchOnCwCenter20MHZII.fromArray(ubffr) == null) return null;
    CFrameSwitchOnCwCenter20MHZIIPin f = new CFrameSwitchOnCwCenter20MHZIIPin(0, 0);
    return f.probe(data, 1, 1) ? f : null;
  }
}

class CFrameSwitchAllOnIIPin : CFrameSwitchAllOnII
{
  public CFrameSwitchAllOnIIPin(int ub, int pin)
    : base(ub)
  {
    Array.Resize(ref m_frame.send, m_frame.send.Length + 1);
    m_frame.send[0] += 1;
    m_name += " (PIN)";
    m_frame.send[4] = (byte)pin;
  }

  [System.ComponentModel.Category("Properties")]
  public int Pin
  {
    get
    {
      return m_frame.send[4];
    }
    set
    {
      m_frame.send[4] = (byte)value;
    }
  }

  public new static CFrameSwitchAllOnIIPin fromArray(byte[] data)
  {
    byte[] ubffr = CByteArray.Sub(data, 0, data.Length - 1);
    if (ubffr == null || ubffr.Length == 0) return null;
    ubffr[0] += 255;
    if (CFrameSwitchAllOnII.fromArray(ubffr) == null) return null;
    CFrameSwitchAllOnIIPin f = new CFrameSwitchAllOnIIPin(0, 0);
    return f.probe(data, 1, 1) ? f : null;
  }
}

class CFrameChannelChangeIIPin : CFrameChannelChangeII
{
  public CFrameChannelChangeIIPin(int ub, int pin)
    : base(ub)
  {
    Array.Resize(ref m_frame.send, m_frame.send.Length + 1);
    m_frame.send[0] += 1;
    m_name += " (PIN)";
    m_frame.send[4] = (byte)pin;
  }

  [System.ComponentModel.Category("Properties")]
  public int Pin
  {
    get
    {
      return m_frame.send[4];
    }
    set
    {
      m_frame.send[4] = (byte)value;
    }
  }

  public new static CFrameChannelChangeIIPin fromArray(byte[] data)
  {
    byte[] ubffr = CByteArray.Sub(data, 0, data.Length - 1);
    if (ubffr == null || ubffr.Length == 0) return null;
    ubffr[0] += 255;
    if (CFrameChannelChangeII.fromArray(ubffr) == null) return null;
    CFrameChannelChangeIIPin f = new CFrameChannelChangeIIPin(0, 0);
    return f.probe(data, 1, 1) ? f : null;
  }
}

class CFramePowerOffIPin : CFramePowerOffI
{
  public CFramePowerOffIPin(int ub, int pin)
    : base(ub)
  {
    Array.Resize(ref m_frame.send, m_frame.send.Length + 1);
    m_frame.send[2] += 2;
    m_name += " (PIN)";
    m_frame.send[5] = (byte)pin;
  }

  [System.ComponentModel.Category("Properties")]
  public int Pin
  {
    get
    {
      return m_frame.send[5];
    }
    set
    {
      m_frame.send[5] = (byte)value;
    }
  }

  public new static CFramePowerOffIPin fromArray(byte[] data)
  {
    byte[] ubffr = CByteArray.Sub(data, 0, data.Length - 1);
    // At least three bytes are needed before send[2] can be lowered by the same 2.
    if (ubffr == null || ubffr.Length < 3) return null;
    ubffr[2] -= 2;
    if (CFramePowerOffI.fromArray(ubffr) == null) return null;
    CFramePowerOffIPin f = new CFramePowerOffIPin(0, 0);
    return f.probe(data, 1, 1) ? f : null;
  }
}

class CFrameChannelChangeIPin : CFrameChannelChangeI
{
  public CFrameChannelChangeIPin(int ub, int pin)
    : base(ub)
  {
    Array.Resize(ref m_frame.send, m_frame.send.Length + 1);
    m_frame.send[2] += 2;
    m_name += " (PIN)";
    m_frame.send[5] = (byte)pin;
  }

  [System.ComponentModel.Category("Properties")]
  public int Pin
  {
    get
    {
      return m_frame.send[5];
    }
    set
    {
      m_frame.send[5] = (byte)value;
    }
  }

  public new static CFrameChannelChangeIPin fromArray(byte[] data)
  {
    byte[] ubffr = CByteArray.Sub(data, 0, data.Length - 1);
    if (ubffr == null || ubffr.Length < 3) return null;
    ubffr[2] -= 2;
    if (CFrameChannelChangeI.fromArray(ubffr) == null) return null;
    CFrameChannelChangeIPin f = new CFrameChannelChangeIPin(0, 0);
    return f.probe(data, 1, 1) ? f : null;
  }
}

public class Block
{
  public Block(uint begin, uint end, TYPE type)
  {
    m_begin = begin;
    m_end = end;
    m_type = type;
  }
  public uint Begin
  {
    get
    {
      return m_begin;
    }
    set
    {
      m_begin = value;
    }
  }
  public uint End
  {
    get
    {
      return m_end;
    }
    set
    {
      m_end = value;
    }
  }
  public TYPE Type
  {
    get
    {
      return m_type;
    }
    set
    {
      m_type = value;
    }
  }

  private uint m_begin;
  private uint m_end;
  private TYPE m_type;


  // The block type

  public enum TYPE
  {
    BOOTCODE,
    FIRMWARE,
    RECOVERY,
    DATABASE,
    UPDATABLE,
    BURNIN,
    LTL,
    SPECTRUM
  }
}

// private memory map layout

partial class CMemory {

  private partial class Sector : Block
  {
    public int ID
    {
      get
      {
        return m_id;
      }
      set
      {
        m_id = value;
      }
    }
    private int m_id;

    /// <summary>
    /// Sectors are 4 KiB (1 &lt;&lt; 12), and an address shifted right by SHIFT gives its index in
    /// the map.
    /// </summary>
    public static int SHIFT = 12;
    public static int SIZE = 1 << Sector.SHIFT;
  }

  // factory method (block layouts are system specific)

  public static CMemory get_Layout(OS os) {
    // Every block starts on a 4 KiB boundary and ends one byte before another, which add requires.
    // An OS not listed leaves layout null and yields an empty map.
    Block[] layout = null;
    switch (os)
    {
      case OS.BCM:
        layout = new Block[] {
          new Block(0x00000, 0x2FFFF, Block.TYPE.FIRMWARE),
          new Block(0x30000, 0x5FFFF, Block.TYPE.RECOVERY),
          new Block(0x70000, 0x70FFF, Block.TYPE.BURNIN),
          new Block(0x71000, 0x71FFF, Block.TYPE.DATABASE),
          new Block(0x72000, 0x72FFF, Block.TYPE.DATABASE),
          new Block(0x73000, 0x73FFF, Block.TYPE.DATABASE),
          new Block(0x74000, 0x74FFF, Block.TYPE.DATABASE),
          new Block(0x75000, 0x7CFFF, Block.TYPE.LTL)
        };
        break;
      case OS.ENT:
        layout = new Block[] {
          new Block(0x00000, 0x00FFF, Block.TYPE.BOOTCODE),
          new Block(0x01000, 0x01FFF, Block.TYPE.BURNIN),
          new Block(0x02000, 0x02FFF, Block.TYPE.DATABASE),
          new Block(0x03000, 0x03FFF, Block.TYPE.DATABASE),
          new Block(0x04000, 0x04FFF, Block.TYPE.BOOTCODE),
          new Block(0x05000, 0x05FFF, Block.TYPE.DATABASE),
          new Block(0x06000, 0x07FFF, Block.TYPE.DATABASE),
          new Block(0x08000, 0x16FFF, Block.TYPE.FIRMWARE),
          new Block(0x18000, 0x1FFFF, Block.TYPE.DATABASE),
          new Block(0x20000, 0x2EFFF, Block.TYPE.RECOVERY),
          new Block(0x30000, 0x37FFF, Block.TYPE.LTL)
        };
        break;
      case OS.FSC:
        layout = new Block[] {
          new Block(0x00000, 0x00FFF, Block.TYPE.BOOTCODE),
          new Block(0x01000, 0x37FFF, Block.TYPE.FIRMWARE),
          new Block(0x38000, 0x38FFF, Block.TYPE.DATABASE),
          new Block(0x39000, 0x39FFF, Block.TYPE.DATABASE),
          new Block(0x3A000, 0x3AFFF, Block.TYPE.SPECTRUM),
          new Block(0x3B000, 0x3BFFF, Block.TYPE.BURNIN),
          new Block(0x3C000, 0x3FFFF, Block.TYPE.LTL),
          new Block(0x40000, 0x76FFF, Block.TYPE.RECOVERY),
          new Block(0x78000, 0x78FFF, Block.TYPE.DATABASE),
          new Block(0x7A000, 0x7AFFF, Block.TYPE.DATABASE)
        };
        break;
    }
    return new CMemory(layout);
  }

  // public interface as a property exposing its memory layout
  // including an overloaded indexer to get all blocks of a specified type
  [System.Runtime.CompilerServices.IndexerName("Blocks")]
  public Block[] this[Block.TYPE type]
  {
    // Returns one entry per mapped 4 KiB sector of the type, in address order, rather than one per
    // block: the BCM FIRMWARE block 0x00000-0x2FFFF yields 48 entries.
    get
    {
      Sector[] m;
      Block[] b2;
      int current;
      int total;
      Block[] b1 = null;
      m = m_map;
      b1 = new Block[m.Length];
      {
        current = 0;
        total = m.Length;
        for (int i = 0; i < total; i++)
        {
          Sector j2 = m[i];
          if (j2 != null)
            if (j2.Type == type)
            {
              b1[current] = m_map[i];
              current++;
            }
        }
      }
      Array.Resize<Block>(ref b1, current);
      b2 = b1;
      return b2;
    }
  }

  private int[] m_cnt;          // count per block IDs (internal block indexer)
  private CMemory.Sector[] m_map; // memory map (crossbar)

  private CMemory(Block[] block)
  {
    // 128 slots of 4 KiB cover addresses up to 0x7FFFF, and m_cnt holds one counter per block ID.
    // A block that add rejects is simply absent from the map.
    m_cnt = new int[(m_map = new Sector[128]).Length];
    if (block != null) {
      for (int i = 0; i < block.Length; i++)
        add(block[i]);
    }
  }

  private int add(Block block)
  {
    int idx, cnt; // local index, count
    int[] _cnt; // overloaded counter
    int lower, upper; // block mapping

    lower = (int)block.Begin >> Sector.SHIFT;
    upper = (int)block.End >> Sector.SHIFT;

    // Accepts only whole sectors: 0x71000-0x71FFF passes, while 0x71000-0x71800 does not.
    if ((int)block.Begin % Sector.SIZE == 0 && (int)block.End % Sector.SIZE == (Sector.SIZE - 1))
    {
      if (lower <= upper && upper < m_map.Length) 
      {

        // The first ID with a zero count is unused, so each block that places sectors gets its own
        // ID.
        for (idx = 0, _cnt = m_cnt, cnt = _cnt.Length; idx < cnt; ++idx)
        {
          if (_cnt[idx] == 0)
            break;
        }
        for (int i = lower; i <= upper; ++i)
        {
          // Overlapping an already mapped sector returns -1.
          if (m_map[i] != null) return -1;
          m_map[i] = new Sector(idx, (uint)(i << Sector.SHIFT), block.Type);
          _cnt = m_cnt;
          // m_cnt[idx] ends up as the block's sector count, which the private accept compares
          // against.
          ++_cnt[idx];
        }
        return 0;
      }
    }
    return -1;
  }

  // accepts updates working on a temporary memory map
  public bool accept(CRequest req)
  {
    // Walks the chain through Next. An enter-program filter opens a pending one-sector UPDATABLE
    // block at its Offset, and a confirm commits it to the temporary map. A reset or code
    // relocation checks the batch so far against this layout and starts a new batch.
    CRequest crr = req;
    if (req != null)
    {
      Block b = null;
      bool firmware = false;

      CMemory trm = new CMemory(null);
      // ^ temporary memory map
      do
      {
        if (crr.Filter != null)
        {
          if (crr.Filter.GetType() == typeof(CNvramEnterProgWo))
          {
            CNvramEnterProgWo cfw = (CNvramEnterProgWo)crr.Filter;
            // Offset 0x71000 gives the block 0x71000-0x71FFF, since 4096 + 0x70FFF = 0x71FFF.
            uint offs = (uint)cfw.Offset - 1;
            b = new Block
            (
              (uint)cfw.Offset,
              (uint)Sector.SIZE + offs,
              Block.TYPE.UPDATABLE
            );
            firmware = true;
          }
          else if (crr.Filter.GetType() == typeof(CNvramEnterProgWoLz)
          || crr.Filter.GetType() == typeof(CNvramEnterProgWoLzBurst))
          {
            // The burst type is also read through the CNvramEnterProgWoLz cast to get its Offset.
            CNvramEnterProgWoLz celw = (CNvramEnterProgWoLz)crr.Filter;
            uint offs = (uint)celw.Offset - 1;
            b = new Block
            (
              (uint)celw.Offset,
              (uint)Sector.SIZE + offs,
              Block.TYPE.UPDATABLE
            );
            firmware = true;
          }
          else if (crr.Filter.GetType() == typeof(CNvramConfirm))
          {
            // A confirm with no pending block, or with one that is unaligned or overlaps an
            // earlier write in the batch, rejects the whole chain.
            if (b == null) return false;
            if (trm.add(b)!=0) return false;
            b = null;
          }
          else if (crr.Filter.GetType() == typeof(CFrameReset)
          || crr.Filter.GetType() == typeof(CNvramCodeRelocate))
          {
            if (!accept(trm)) return false;
            trm = new CMemory(null);
            firmware = false;
            b = null;
          }
        }
        crr = crr.Next;
      } while (crr != null);

      // Writes still pending after the last reset are checked too; a chain with no enter-program
      // filter since then passes.
      if (firmware && !accept(trm)) return false; // emulate NVRAM program part
    }
    return true;
  }

  // this is supposed to filter additive update attempts
  // which mean damage to the DUT's configuration sector

  private bool accept(CMemory update)
  {
    int i, j;
    bool fb;
    bool fw;
    int[] cnt;
    Sector s;
    int[] ic;
    // For each sector the update writes that this layout also maps, counts writes per block ID and
    // notes whether FIRMWARE or RECOVERY is touched; sectors outside the layout are ignored.
    i = m_cnt.Length;
    ic = new int[i];
    fw = fb = false;
    for (j = 0; j < i; ++j)
    {
      if (update.m_map[j] == null) continue;
      s = m_map[j];
      if (s == null) continue;
      ++ic[s.ID];
      fw |= (m_map[j].Type == Block.TYPE.FIRMWARE);
      fb |= (m_map[j].Type == Block.TYPE.RECOVERY);
    }

    // Any block touched must be written in every one of its sectors. Writing 10 of the BCM
    // FIRMWARE block's 48 sectors fails, while a single-sector BCM DATABASE block passes with one
    // write.
    for (i = 0, cnt = m_cnt, j = cnt.Length; i < j; ++i)
    {
      int c = ic[i];
      if (c != 0 && c != cnt[i]) return false;
    }

    // A single batch may not touch both FIRMWARE and RECOVERY.
    if (fw && fb) return false;
    else return true;
  }
}

class CSectorInfo
{
  public int offset;
  public uint index;
  public uint crc;
  public uint framesCount;
  public uint framesDataSize;

  public void calcCRC(byte[] data, OS sys)
  {
    // BCM and FSC use Module1.bcm_crc16 with -1 as its first argument, and ENT uses
    // Module1.ent_crc32. Any other OS leaves crc as it was, and the value is logged either way.
    switch (sys)
    {
      case OS.BCM:
      case OS.FSC:
          crc = Module1.bcm_crc16(-1, data);
      break;
      case OS.ENT:
          crc = Module1.ent_crc32(data);
      break;
    }
    Console.WriteLine("[CSectorInfo] 0x{0:X2} crc: 0x{1:X4}", index, crc); 
  }
}

// list of CSectorInfo objects for a specific os

partial class CSectorInfoList
{
  private OS m_sys;

  /// <summary>
  /// Same 4 KiB as CMemory.Sector.SIZE.
  /// </summary>
  private static int SECTOR_SIZE = 1 << 12;

  /// <summary>
  /// readonly fixes only the list reference; entries can still be added and removed.
  /// </summary>
  public readonly System.Collections.Generic.List<CSectorInfo> sectors;

  public CSectorInfoList(OS sys)
  {
    m_sys = sys;
    sectors = new System.Collections.Generic.List<CSectorInfo>();
  }
}
