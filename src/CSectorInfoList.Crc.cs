using System;
using System.Collections.Generic;

partial class CSectorInfoList
{
  /// <summary>
  /// Puts a sector CRC check in front of each one-sector program write of the file: the CRC of
  /// the sector as the write leaves it (unwritten bytes erased, FF). A device whose sector
  /// already has that CRC skips the write.
  /// </summary>
  public void getSectorsCRC(CRequest file)
  {
    for (CRequest req = file; req != null; req = req.Next)
    {
      CFilter enter = req.Filter;
      int offset;
      bool lz = enter is CNvramEnterProgWoLz;
      if (!(enter is CNvramEnterProgWo) && !(enter is CNvramEnterProgWoBurst) && !lz)
        continue;
      unsafe
      {
        if (!enter.getOffset(&offset))
          continue;
      }
      var written = new List<byte>();
      int frames = 0;
      for (CFilter f = enter.Next; f != null; f = f.Next)
        if (f.getWriteData(written))
          ++frames;
      byte[] data = written.ToArray();
      if (lz)
      {
        byte[] unpacked = new byte[data.Length >= 4 ? data[2] << 8 | data[3] : 0];
        if (!Module1.decompressLz(data, unpacked))
          continue;
        data = unpacked;
      }
      if ((offset & (SECTOR_SIZE - 1)) != 0 || data.Length > SECTOR_SIZE)
        continue;
      byte[] sector = new byte[SECTOR_SIZE];
      for (int i = 0; i < sector.Length; ++i)
        sector[i] = i < data.Length ? data[i] : (byte)0xFF;
      var info = new CSectorInfo();
      info.offset = offset;
      info.index = (uint)(offset >> 12);
      info.framesCount = (uint)frames;
      info.framesDataSize = (uint)written.Count;
      info.calcCRC(sector, m_sys);
      sectors.Add(info);
      req.pushFront(new CSectorCrcChecker(info.crc, (int)info.index));
    }
  }
}
