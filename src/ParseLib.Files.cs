using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using USB;

internal partial class ParseLib
{
  /// <summary>
  /// Reads a configuration text file (the format CDBLornerex.ToTxtFile writes) into the image of
  /// data.data, and the optional [DLNB] section into data.dlnb. False when the file is missing,
  /// a section or a value is malformed.
  /// </summary>
  public static bool parseFile (string filename, CfgFileData data)
  {
    // Left null until the file opens, so the finally block closes only a file that was actually
    // opened.
    CIniFile ini = null;
    try
    {
      ini = new CIniFile (filename);
      var ver = ini["[ODU_VER]"];
      if (ver == null || !ver.ContainsKey ("version"))
        return false;
      var db = new CDbLornerexInternal ();
      string[] v = CStringConverter.splitComma (ver["version"]);
      if (v.Length != 4)
        return false;
      // The four comma-separated bytes are packed with the first one highest, so "1,2,3,4" becomes
      // 0x01020304. A part above 255 throws and the whole parse returns false.
      db.odu_ver = (uint) (byte.Parse (v[0]) << 24 | byte.Parse (v[1]) << 16 | byte.Parse (v[2]) << 8 | byte.Parse (v[3]));

      var name = ini["[ODU_NAME]"];
      if (name != null && name.ContainsKey ("name"))
      {
        // The quotes are removed before the length check. Up to 12 characters are accepted, one
        // byte each, and the unused bytes of the 12 stay zero.
        string text = name["name"].Trim ('"');
        if (text.Length > 12)
          return false;
        var bytes = new sbyte[12];
        for (int i = 0; i < text.Length; i++)
          bytes[i] = (sbyte) text[i];
        db.odu_name = bytes;
      }

      // Without this section the LO fields keep their defaults. Within the section, a missing key
      // gives LO (0, 0).
      var lo = ini["[ODU_LO]"];
      if (lo != null)
      {
        db.odu_stblo = pair (lo, "stb");
        db.set_odu_inlo (POSITION.A, pair (lo, "input_a"));
        db.set_odu_inlo (POSITION.B, pair (lo, "input_b"));
      }

      // A missing section reads as empty, so every flag below is false and every integer is 0.
      var boot = ini["[ODU_BOOT]"] ?? new Dictionary<string, string> ();
      db.odu_boot_fixed_css = yes (boot, "fixed_css");
      db.odu_boot_persistent_css = yes (boot, "persistent_css");
      db.odu_boot_ignore_494_607 = yes (boot, "ignore_494_607");
      db.odu_boot_legacy_mode = yes (boot, "legacy_mode");
      db.odu_boot_diseqc_mask = integer (boot, "diseqc_mask");
      db.odu_boot_output_mask = integer (boot, "output_mask");
      db.odu_boot_hsamp_input = yes (boot, "hsamp_input");
      db.odu_boot_hsamp_output = yes (boot, "hsamp_output");
      db.odu_boot_agc_freeze_universal = yes (boot, "agc_freeze_universal");
      db.odu_boot_agc_freeze_css = yes (boot, "agc_freeze_css");
      db.odu_boot_dac_atten = integer (boot, "dac_atten");
      db.odu_boot_bs_not_cs = yes (boot, "bs_not_cs");
      db.odu_agc = integer (boot, "agc_input");
      db.power_threshold = integer (boot, "power_threshold");
      db.odu_boot_sat_cd = yes (boot, "sat_cd");
      db.dlnb_db_up_allowed = yes (boot, "dlnb_db_up_allowed");
      db.bypass_out_filter = yes (boot, "bypass_out_filter");
      db.odu_boot_sat_group = integer (boot, "sat_group");
      db.odu_boot_sat_single_band = yes (boot, "sat_single_band");
      db.allow_satcr = yes (boot, "allow_satcr");
      db.disable_power_savings = yes (boot, "disable_power_savings");
      db.lock_db_update = yes (boot, "lock_db_update");
      db.disable_dlnb_cwtone = yes (boot, "disable_dlnb_cwtone");
      db.dlnb_versionid = integer (boot, "dlnb_versionid");
      db.dlnb_updated_once = yes (boot, "dlnb_updated_once");
      db.dlnb_hwid = integer (boot, "dlnb_hwid");
      db.dlnb_tlf_hwid = yes (boot, "dlnb_tlf_hwid");
      // The value is shifted as unsigned, so "0x4000" stores 2.
      db.reserved0 = (int) ((uint) integer (boot, "reserved0") >> 13);
      db.reserved1 = integer (boot, "reserved1");

      // A missing section gives all-zero masks. A malformed range list throws.
      var mask = ini["[ODU_MASK]"] ?? new Dictionary<string, string> ();
      db.odu_css_default = (int) masks (mask, "default");
      db.odu_css_50494 = (int) masks (mask, "50494");
      db.odu_css_50607 = (int) masks (mask, "50607");
      db.odu_css_mask = (int) masks (mask, "css_map_607");

      var band = ini["[ODU_BAND]"];
      // The map must have exactly 8 ports, or the file is rejected.
      if (band != null && band.ContainsKey ("map"))
      {
        string[] map = CStringConverter.splitComma (band["map"]);
        if (map.Length != 8)
          return false;
        db.odu_ports = Array.ConvertAll (map, s => int.Parse (s.Trim ()));
      }

      var align = ini["[ODU_UB_ALIGN]"];
      var css = ini["[ODU_UB_CSS]"];
      var fixedFreq = ini["[ODU_FIXED_FREQ]"];
      // Keys are 1-based (UB1..UB32, FREQ1..FREQ32) and map to band indexes 0..31.
      for (int i = 0; i < 32; i++)
      {
        string key = "UB" + (i + 1);
        if (align != null && align.ContainsKey (key))
        {
          string[] f = fields (align[key], 3, 3);
          db.set_odu_align_freq (i, dec (f[0]));
          db.set_odu_align_agc_gain (i, int.Parse (f[1]));
          db.set_odu_align_bandwidth (i, int.Parse (f[2]));
        }
        if (css != null && css.ContainsKey (key))
        {
          // The fifth field, the AGC value, is optional. Four or five fields are accepted.
          string[] f = fields (css[key], 4, 5);
          db.set_odu_ubx_freq (i, dec (f[0]));
          db.set_odu_ubx_group (i, int.Parse (f[1]));
          db.set_odu_ubx_bandwidth (i, int.Parse (f[2]));
          db.set_odu_ubx_pin (i, int.Parse (f[3]));
          if (f.Length == 5)
            db.set_odu_align_agc_value (i, int.Parse (f[4]));
        }
        key = "FREQ" + (i + 1);
        if (fixedFreq != null && fixedFreq.ContainsKey (key))
        {
          string[] f = fields (fixedFreq[key], 3, 3);
          // The position name must match exactly. An unknown name throws, and the parse returns
          // false.
          var position = (POSITION) Enum.Parse (typeof (POSITION), f[0].Trim ());
          decimal transponder = dec (f[1]);
          // Any value other than "H" is taken as vertical.
          var polarization = f[2].Trim () == "H" ? POLARIZATION.HORIZONTAL : POLARIZATION.VERTICAL;
          // The transponder is truncated to an integer only to pick its Ku band. The full decimal
          // value is stored.
          db.set_odu_freqx (i, position, polarization, CBand.Ku ()[(int) transponder], transponder);
        }
        // The AGC of a user band varies with its alignment band, as the devices store it.
        db.set_odu_align_agc_variable (i, db.get_odu_align_agc_valid (i) && db.get_odu_align_freq (i) != 300);
      }

      // A fresh DLNB is made on each call, so without a [DLNB] section its fields hold the DLNB
      // defaults, not earlier values.
      data.dlnb = new DLNB ();
      var dlnb = ini["[DLNB]"];
      if (dlnb != null)
      {
        // These casts keep only the low bits, so a pid of 0x12345 is stored as 0x2345.
        data.dlnb.oemid = (byte) integer (dlnb, "oemid");
        data.dlnb.pid = (ushort) integer (dlnb, "pid");
        data.dlnb.hwid = (byte) integer (dlnb, "hwid");
        data.dlnb.sid = (byte) integer (dlnb, "sid");
        data.dlnb.ubid = (byte) integer (dlnb, "ubid");
        data.dlnb.level = (ushort) integer (dlnb, "level");
      }
      // data.data is assigned only here. On an early false, data.data is untouched, but data.dlnb
      // may already be replaced.
      data.data = db.serialize ();
      return true;
    }
    catch (Exception)
    {
      // Every parse failure (format, overflow, bad enum, file errors) becomes false.
      return false;
    }
    finally
    {
      if (ini != null)
        ini.close ();
    }
  }

  private static LO pair (Dictionary<string, string> section, string key)
  {
    // A missing key gives zero frequencies. A present key needs exactly two integers.
    if (!section.ContainsKey (key))
      return new LO (0, 0);
    string[] f = fields (section[key], 2, 2);
    return new LO (int.Parse (f[0]), int.Parse (f[1]));
  }

  private static bool yes (Dictionary<string, string> section, string key)
  {
    if (!section.ContainsKey (key))
      return false;
    string value = section[key];
    // Only lowercase "yes" and "no" are accepted. Any other text throws, and parseFile turns that
    // into false.
    if (value == "yes")
      return true;
    if (value == "no")
      return false;
    throw new FormatException (key);
  }

  private static int integer (Dictionary<string, string> section, string key)
  {
    // A missing or empty value reads as 0.
    if (!section.ContainsKey (key) || section[key].Length == 0)
      return 0;
    string value = section[key];
    if (value.StartsWith ("0x", StringComparison.OrdinalIgnoreCase))
      return (int) uint.Parse (value.Substring (2), NumberStyles.HexNumber);
    return int.Parse (value);
  }

  private static uint masks (Dictionary<string, string> section, string key)
  {
    uint mask = 0;
    // A missing key gives an empty mask.
    if (section.ContainsKey (key) && !Module1.rangesToMask (section[key], out mask))
      throw new FormatException (key);
    return mask;
  }

  private static string[] fields (string value, int min, int max)
  {
    string[] f = CStringConverter.splitComma (value);
    // Both bounds are inclusive.
    if (f.Length < min || f.Length > max)
      throw new FormatException (value);
    return f;
  }

  private static decimal dec (string text)
  {
    // The invariant culture makes "1210.5" parse the same whatever the machine's decimal
    // separator.
    return decimal.Parse (text.Trim (), CultureInfo.InvariantCulture);
  }

  /// <summary>
  /// Writes the dLNB update of a static configuration as DiSEqC text lines: a Config Request
  /// (ID = session, Version = version id, Packets), one Configure per fixed user band
  /// (IF = transponder minus its input LO, output frequency and bandwidth of the band, AGC the
  /// top 5 bits of a fixed gain) and a Commit whose CRC is the CRC-8 of the Configure frames
  /// without their own CRC bytes. Beside it, when the dialog asks for them, the raw .dln file and
  /// the .ts distribution file.
  /// </summary>
  public static void genDlnbFile (string filename, DLNB dlnb, byte[] image)
  {
    var db = new CDbLornerexInternal ();
    // When the image does not load, no file is written.
    if (db.load (image) != 0)
      return;
    var frames = new List<CFrameDlnbConfig> ();
    var all = new List<byte> ();
    for (int i = 0; i < 32; i++)
    {
      // Only bands that have the CSS default flag and a fixed frequency get a Configure frame.
      if (!db.get_odu_css_default (i) || db.get_odu_freqx (i) == 0)
        continue;
      var configure = new CFrameDlnbConfig ();
      POSITION position = db.get_odu_freqx_pos (i);
      int transponder = (int) db[i];
      BAND band = CBand.Ku ()[transponder];
      // Positions A and C use the input A LO. Every other position uses input B.
      LO lo = db.get_odu_inlo (position == POSITION.A || position == POSITION.C ? POSITION.A : POSITION.B);
      configure.UB = i;
      // For example, a transponder of 11700 with a band LO of 9750 gives an IF of 1950.
      configure.InputFreq = transponder - lo[band];
      configure.Polarization = db.get_odu_freqx_polarity (i);
      configure.Band = band;
      // For example, a gain of 0x7C0 gives 31. A valid AGC value sends 0.
      configure.AGC = db.get_odu_align_agc_valid (i) ? 0 : db.get_odu_align_agc_gain (i) >> 6;
      configure.OutputFreq = (int) db.get_odu_ubx_freq (i);
      configure.Bandwidth = db.get_odu_ubx_bandwidth (i);
      frames.Add (configure);
      byte[] frame = ((CPic.Frame) configure).send;
      // Each frame's last byte, its own CRC, is left out of the Commit CRC.
      all.AddRange (frame.Take (frame.Length - 1));
    }
    // This zero byte is part of the Commit CRC input, so removing it changes every CRC.
    all.Add (0);
    var request = new CFrameDlnbCfgRequest ();
    request.ID = dlnb.sid;
    request.Version = dlnb.ubid;
    request.Packets = (byte) frames.Count;
    var commit = new CFrameDlnbCommit ();
    commit.ID = dlnb.sid;
    commit.CRC = CDlnbFrame.crc8 (all.ToArray ());
    commit.Version = dlnb.ubid;

    // Frames are sent as Config Request, then the Configures, then Commit.
    var chain = new List<CFilter> { request };
    chain.AddRange (frames);
    chain.Add (commit);
    // This is an 8-byte header with pid and level high byte first, so pid 0x1234 is written as
    // 0x12, 0x34.
    var raw = new List<byte> { dlnb.oemid, (byte) (dlnb.pid >> 8), (byte) dlnb.pid, dlnb.hwid, dlnb.sid, dlnb.ubid, (byte) (dlnb.level >> 8), (byte) dlnb.level };
    using (var writer = new StreamWriter (filename))
    {
      // The header line starts with ';' so readers of the file skip it as a comment.
      writer.WriteLine ("; dLNB update, level " + CStringConverter.firmware (dlnb.level, '.') + ", OEM " + dlnb.oemid + ", PID " + dlnb.pid + ", HWID " + dlnb.hwid);
      foreach (CFilter frame in chain)
      {
        writer.WriteLine (frame.SendBuffer);
        // Unlike the CRC input, the raw file gets whole frames, CRC included.
        raw.AddRange (((CPic.Frame) frame).send);
      }
    }
    // Raw file, as the dLNB receives the update: the identifiers, then the frames' bytes.
    if (dlnb.genDLNFile)
      File.WriteAllBytes (Path.ChangeExtension (filename, ".dln"), raw.ToArray ());
    // TS distribution file: the same bytes in 188-byte transport stream packets on the PID.
    if (dlnb.genTSFile)
      using (var ts = File.Create (Path.ChangeExtension (filename, ".ts")))
        for (int at = 0; at < raw.Count; at += 184)
        {
          // Unused payload bytes stay 0xFF, so the last, partial packet is padded.
          byte[] packet = Enumerable.Repeat ((byte) 0xFF, 188).ToArray ();
          // 0x47 is the MPEG transport stream sync byte.
          packet[0] = 0x47;
          // The payload-start flag is set only on the first packet. The 13-bit PID's top 5 bits go
          // here, so 0x1234 gives 0x52.
          packet[1] = (byte) ((at == 0 ? 0x40 : 0) | (dlnb.pid >> 8 & 0x1F));
          packet[2] = (byte) dlnb.pid;
          // 0x10 means payload only. The low nibble is the continuity counter, the packet index
          // modulo 16.
          packet[3] = (byte) (0x10 | (at / 184 & 0x0F));
          raw.CopyTo (at, packet, 4, Math.Min (184, raw.Count - at));
          ts.Write (packet, 0, packet.Length);
        }
  }

  /// <summary>
  /// Programs an Intel HEX image through the open bootloader: erase, write, then read back and
  /// compare. Progress goes out in per mille.
  /// </summary>
  public unsafe bool loadHexfile (byte[] data)
  {
    // A malformed file fails before any command reaches the device.
    var blocks = hexBlocks (data);
    if (blocks == null)
      return false;
    void* handle = Module1.bootloaderHandle ();
    int total = 0, done = 0;
    foreach (var block in blocks)
      total += block.Value.Length;
    progressDelegate (0);
    // The status must be exactly one zero byte.
    byte[] status = Module1.bootloaderCommand (handle, new byte[] { 0x65 }, true);
    if (status == null || status.Length != 1 || status[0] != 0)
      return false;
    // The first command takes 50 per mille. Writing and verifying share the remaining 950.
    progressDelegate (50);
    for (int pass = 0; pass < 2; pass++)
    {
      foreach (var block in blocks)
      {
        for (int offset = 0; offset < block.Value.Length; )
        {
          // Writes carry up to 48 bytes and reads up to 56. A block's last chunk is shorter.
          int n = Math.Min (pass == 0 ? 48 : 56, block.Value.Length - offset);
          int address = block.Key + offset;
          byte[] reply;
          if (pass == 0)
          {
            var command = new byte[4 + n];
            command[0] = 0x77;
            // The address is sent as three bytes, high first.
            command[1] = (byte) (address >> 16);
            command[2] = (byte) (address >> 8);
            command[3] = (byte) address;
            Array.Copy (block.Value, offset, command, 4, n);
            reply = Module1.bootloaderCommand (handle, command, true);
            if (reply == null || reply.Length != 1 || reply[0] != 0)
              return false;
          }
          else
          {
            reply = Module1.bootloaderCommand (handle, new byte[] { 0x72, (byte) (address >> 16), (byte) (address >> 8), (byte) address, (byte) n }, true);
            // A short reply or any differing byte fails the verify.
            if (reply == null || reply.Length != n)
              return false;
            for (int k = 0; k < n; k++)
              if (reply[k] != block.Value[offset + k])
                return false;
          }
          offset += n;
          done += n;
          // done runs over both passes, hence 2 * total. For example, with total 1000, the end of
          // the write pass shows 50 + 475 = 525. Max(1, total) avoids dividing by zero when there
          // is no data.
          progressDelegate (50 + done * 950 / (2 * Math.Max (1, total)));
        }
      }
    }
    progressDelegate (1000);
    return true;
  }

  /// <summary>Data records of an Intel HEX text by address; null on a malformed record.</summary>
  private static List<KeyValuePair<int, byte[]>> hexBlocks (byte[] data)
  {
    var blocks = new List<KeyValuePair<int, byte[]>> ();
    int upper = 0;
    foreach (string raw in System.Text.Encoding.ASCII.GetString (data).Split ('\n'))
    {
      // Trim also removes the '\r' of CRLF lines.
      string line = raw.Trim ();
      if (line.Length == 0)
        continue;
      // The shortest record is ':' plus 10 hex digits: count, 2 address bytes, type and checksum.
      if (line[0] != ':' || line.Length < 11 || (line.Length - 1) % 2 != 0)
        return null;
      var record = new byte[(line.Length - 1) / 2];
      for (int i = 0; i < record.Length; i++)
        if (!CDiseqcFile.parse (line.Substring (1 + 2 * i, 2), ref record[i]))
          return null;
      // The byte sum wraps, so a correct record, checksum included, adds up to 0 modulo 256.
      byte sum = 0;
      foreach (byte b in record)
        sum += b;
      // The length is the data count plus 5 bytes: count, address, type and checksum.
      if (sum != 0 || record[0] + 5 != record.Length)
        return null;
      int address = record[1] << 8 | record[2];
      switch (record[3])
      {
        case 0x00:
          var bytes = new byte[record[0]];
          Array.Copy (record, 4, bytes, 0, bytes.Length);
          blocks.Add (new KeyValuePair<int, byte[]> (upper + address, bytes));
          break;
        // The end-of-file record stops parsing, and later lines are ignored. Unknown record types
        // are skipped.
        case 0x01:
          return blocks;
        case 0x02:
          // A segment address is shifted by 4, so 0x1000 gives 0x10000.
          upper = (record[4] << 8 | record[5]) << 4;
          break;
        case 0x04:
          // A linear address supplies the top 16 bits, so 0x0001 gives 0x10000.
          upper = (record[4] << 8 | record[5]) << 16;
          break;
      }
    }
    // Without an end-of-file record, every record read is returned.
    return blocks;
  }
}
