// Stand-in for the satellite device (Unicable switch or LNB) on the programmer's DiSEqC bus. It
// answers the frames the program sends from a memory of its own: the configuration image
// (personalisation area), the program flash and its user-band state; writes change that memory
// and reads return it.
//
// Settings (environment): MPUSB_DEVICE_IMAGE names the configuration image it starts from
// (default: device.bin beside this library), MPUSB_DEVICE_FIRMWARE its firmware number
// (default 20), MPUSB_DEVICE_OS its chip family ENTROPIC, BROADCOM or MXLLORNEREX (default
// ENTROPIC) and MPUSB_DEVICE_PORT the output port the programmer is plugged into (default 0).
//
// Image layout used here (the program's configuration image): version u32 LE at 0, name at 4..15,
// LOs at 0x14/0x18 (low band bits 0-15, high 16-31), boot flags at 0x1C (bit 10 dLNB updates
// allowed, 17 updated once, 24-31 dLNB version), masks css_default/50494/50607/map at 0x34..0x43,
// user bands u32 LE at 0x4C (bits 0-13 (MHz-300)*8, 14-20 bandwidth, 21-24 group), PINs u16 LE at
// 0xCC (256 = none), transponders u32 LE at 0x18C (bits 0-16 MHz*8, 17-18 position, 19
// horizontal, 20 high band), CRC-32 of the bytes before it at 0x20C.
//
// Flash: the chip family's map (firmware block, burn-in sector, long-term log sectors, below).
// A program write erases the 4 KiB sectors it touches. Once the firmware block has been written,
// its first word (big-endian) is the firmware version the device reports.
using System;
using System.Collections.Generic;
using System.IO;

namespace MpUsbApi
{
    public partial class Device
    {
        public const int FLASH_SIZE = 0x80000;

        public uint Firmware;
        public string Os;
        public byte Port;
        public byte[] Perso;
        public byte[] Factory;
        public readonly byte[] Flash = new byte[FLASH_SIZE];
        public int Temperature = 38;
        public uint InUse;
        public readonly int[] Tuned = new int[32];
        /// <summary>Bank (position, polarisation, band) each user band was last tuned to.</summary>
        public readonly byte[] Switches = new byte[32];
        public int Resets;

        private enum AREA { NONE, PERSO, PROGRAM, CAPTURE }
        private AREA m_area;
        private bool m_write, m_rle, m_lz, m_burst;
        private int m_offset, m_pointer;
        private byte[] m_source;
        private readonly List<byte> m_written = new List<byte>();
        private readonly List<byte> m_dlnb = new List<byte>();
        private int m_dlnbPackets = -1;

        public Device()
        {
            string image = Environment.GetEnvironmentVariable("MPUSB_DEVICE_IMAGE");
            if (string.IsNullOrEmpty(image))
                image = Path.Combine(Path.GetDirectoryName(new Uri(typeof(Device).Assembly.CodeBase).LocalPath), "device.bin");
            Perso = File.Exists(image) ? File.ReadAllBytes(image) : new byte[0];
            Factory = (byte[])Perso.Clone();
            Firmware = number(Environment.GetEnvironmentVariable("MPUSB_DEVICE_FIRMWARE"), 20);
            Os = Environment.GetEnvironmentVariable("MPUSB_DEVICE_OS") ?? "ENTROPIC";
            Port = (byte)number(Environment.GetEnvironmentVariable("MPUSB_DEVICE_PORT"), 0);
            for (int i = 0; i < Flash.Length; i++) Flash[i] = 0xFF;
            m_clock.Start();
        }

        /// <summary>Flash map of the chip family: firmware block, burn-in sector, long-term log sectors.</summary>
        private int FirmwareBlock { get { return Os == "BROADCOM" ? 0x00000 : Os == "MXLLORNEREX" ? 0x01000 : 0x08000; } }
        private int BurnInSector { get { return Os == "BROADCOM" ? 0x70000 : Os == "MXLLORNEREX" ? 0x3B000 : 0x01000; } }
        private int LtlSector { get { return Os == "BROADCOM" ? 0x75000 : Os == "MXLLORNEREX" ? 0x3C000 : 0x30000; } }
        private int LtlSectors { get { return Os == "MXLLORNEREX" ? 4 : 8; } }

        /// <summary>The version word of a written firmware block, else the setting.</summary>
        public uint CurrentFirmware
        {
            get
            {
                int b = FirmwareBlock;
                uint v = (uint)(Flash[b] << 24 | Flash[b + 1] << 16 | Flash[b + 2] << 8 | Flash[b + 3]);
                return v == 0xFFFFFFFF ? Firmware : v;
            }
        }

        private static uint number(string s, uint dflt)
        {
            if (string.IsNullOrEmpty(s)) return dflt;
            if (s.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) return Convert.ToUInt32(s.Substring(2), 16);
            return uint.Parse(s);
        }

        public void PowerOff()
        {
            advance();
            InUse = 0;
            m_area = AREA.NONE;
        }

        private uint word(int offset)
        {
            if (offset + 4 > Perso.Length) return 0;
            return (uint)(Perso[offset] | Perso[offset + 1] << 8 | Perso[offset + 2] << 16 | Perso[offset + 3] << 24);
        }

        private void setWord(int offset, uint v)
        {
            for (int i = 0; i < 4; i++) Perso[offset + i] = (byte)(v >> 8 * i);
        }

        public uint Version { get { return word(0); } }
        public uint Available { get { return word(0x38) | word(0x3C); } }
        public uint Protected
        {
            get
            {
                uint mask = 0;
                for (int i = 0; i < 32; i++)
                    if ((Available & (1u << i)) != 0 && 0xCC + 2 * i + 1 < Perso.Length && (Perso[0xCC + 2 * i] | Perso[0xCD + 2 * i] << 8) < 256)
                        mask |= 1u << i;
                return mask;
            }
        }

        /// <summary>Centre frequency of user band ub (0-based) in MHz, 0 when it has none.</summary>
        public int Frequency(int ub)
        {
            uint w = word(0x4C + 4 * ub);
            return w == 0 ? 0 : (int)((w & 0x3FFF) / 8) + 300;
        }

        private static byte sum(byte[] d, int count)
        {
            byte s = 0;
            for (int i = 0; i < count; i++) s += d[i];
            return s;
        }

        private static bool checksummed(byte[] d)
        {
            return d.Length >= 3 && d[1] == d.Length && d[d.Length - 1] == sum(d, d.Length - 1);
        }

        /// <summary>Reply in the checksummed framing: 74 len data… sum.</summary>
        private static byte[] crcReply(params byte[] data)
        {
            var r = new byte[data.Length + 3];
            r[0] = 0x74;
            r[1] = (byte)r.Length;
            data.CopyTo(r, 2);
            r[r.Length - 1] = sum(r, r.Length - 1);
            return r;
        }

        private static byte[] be(uint v)
        {
            return new byte[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
        }

        /// <summary>Handles one DiSEqC frame; the reply, or null when the device stays silent.</summary>
        public byte[] Process(byte[] f)
        {
            if (f.Length == 0) return null;
            advance();
            if (m_area != AREA.NONE && m_write && m_burst && (f.Length == 16 || f.Length == 32))
            {
                m_written.AddRange(f);
                return null;
            }
            switch (f[0])
            {
                case 0x7F:
                    return nvram(f);
                case 0xB0:
                    return checksummed(f) ? crcReply(be(CurrentFirmware)) : null;
                case 0xA0:
                    return checksummed(f) ? crcReply(be(Version)) : null;
                case 0xBF:
                    if (!checksummed(f) || Perso.Length < 16) return null;
                    var name = new byte[12];
                    Array.Copy(Perso, 4, name, 0, 12);
                    return crcReply(name);
                case 0xA2:
                    return f.Length == 3 && f[1] == 0x03 && f[2] == 0xA5 ? new byte[] { 0x74, Port } : null;
                case 0xAA:
                    if (!checksummed(f) || f.Length != 7 || f[2] != 0xDE || f[3] != 0xAD || f[4] != 0xBE || f[5] != 0xEF) return null;
                    PowerOff();
                    reboot();
                    return new byte[] { 0xAE };
                case 0xA3:
                    if (!checksummed(f)) return null;
                    Perso = (byte[])Factory.Clone();
                    return new byte[] { 0xAE };
                case 0xA1:
                    return f.Length == 3 && f[2] == 0xA4 ? new byte[] { 0x74, (byte)Temperature } : null;
                case 0x91:
                    return checksummed(f) ? crcReply((byte)Temperature) : null;
                case 0x7A:
                    return mask(f, Available);
                case 0x7B:
                    return mask(f, Protected);
                case 0x7C:
                    return mask(f, InUse);
                case 0x7D:
                    if (f.Length != 2) return null;
                    int fr = Frequency(f[1] >> 3) - 100;
                    if (fr < 0) fr = 0;
                    return new byte[] { 0x74, (byte)((f[1] & 0xF8) | ((fr >> 8) & 7)), (byte)fr };
                case 0x7E:
                    return f.Length == 2 ? new byte[] { 0x74, (byte)(f[1] & 0xF8), Switches[f[1] >> 3] } : null;
                case 0x70:
                case 0x71:
                    return channelChangeII(f);
                case 0xA8:
                    if (!checksummed(f) || f.Length != 4) return null;
                    byte[] sector = f[2] == 0xFF ? Flash : slice(Flash, f[2] << 12, 0x1000);
                    if (Os == "ENTROPIC") return crcReply(be(crc32Mpeg2(sector)));
                    ushort c16 = crc16(sector);
                    return crcReply((byte)(c16 >> 8), (byte)c16);
                case 0xB6:
                    return checksummed(f) && f.Length == 7 ? burnInRun(f[3], f[4] << 8 | f[5]) : null;
                case 0xB7:
                    return checksummed(f) ? burnInStatus() : null;
                case 0xB8:
                    return checksummed(f) ? ltlStatus() : null;
                case 0x40:
                case 0x41:
                case 0x42:
                    dlnb(f);
                    return null;
            }
            if ((f[0] & 0xF0) == 0xE0 && f.Length >= 5 && (f[2] == 0x5A || f[2] == 0x5C))
                return channelChangeI(f);
            return null;
        }

        private static byte[] mask(byte[] f, uint m)
        {
            return f.Length == 1 ? new byte[] { 0x74, (byte)(m >> 24), (byte)(m >> 16), (byte)(m >> 8), (byte)m } : null;
        }

        /// <summary>EN50607: 70 ub<<3|T10..8 T7..0 pos/pol/band (+PIN for 71); T 0 powers off.</summary>
        private byte[] channelChangeII(byte[] f)
        {
            if (f.Length < 4) return null;
            int ub = f[1] >> 3;
            if ((Available & (1u << ub)) == 0) return null;
            if (f[0] == 0x71 && f.Length >= 5 && (Perso[0xCC + 2 * ub] | Perso[0xCD + 2 * ub] << 8) != f[4]) return null;
            int t = ((f[1] & 7) << 8) | f[2];
            Switches[ub] = f[3];
            tune(ub, t == 0 ? 0 : t + 100);
            return null;
        }

        /// <summary>EN50494: E0 10 5A|5C ub<<5|pos<<4|pol<<3|band<<2|T9..8 T7..0 (+PIN).</summary>
        private byte[] channelChangeI(byte[] f)
        {
            int ub = f[3] >> 5;
            int t = ((f[3] & 3) << 8) | f[4];
            Switches[ub] = (byte)((f[3] >> 2) & 7);
            if (f[2] == 0x5C && f.Length >= 6 && (Perso[0xCC + 2 * ub] | Perso[0xCD + 2 * ub] << 8) != f[5]) return null;
            tune(ub, t == 0 ? 0 : t);
            return null;
        }

        private void tune(int ub, int t)
        {
            Tuned[ub] = t;
            if (t == 0) InUse &= ~(1u << ub); else InUse |= 1u << ub;
        }

        private byte[] area()
        {
            switch (m_area)
            {
                case AREA.PERSO: return Perso;
                case AREA.PROGRAM: return Flash;
            }
            return null;
        }

        /// <summary>
        /// Memory access: 7F sub o2 o1 o0 enters an area (00 write, 01 read, 04 write RLE of the
        /// configuration; 02 write, 05 write LZ, 03 read, 06 read LZ of the flash; a trailing AA asks
        /// for raw 16/32-byte data frames), 7F 10 data… writes, 7F 11 n reads n bytes, 7F 20 L2 L1 L0
        /// confirms the L bytes written.
        /// </summary>
        private byte[] nvram(byte[] f)
        {
            if (f.Length < 2) return null;
            byte sub = f[1];
            if (sub <= 0x06 && f.Length >= 5)
            {
                m_offset = m_pointer = (f[2] << 16) | (f[3] << 8) | f[4];
                m_area = (sub == 0 || sub == 1 || sub == 4) ? AREA.PERSO : AREA.PROGRAM;
                m_write = sub == 0 || sub == 2 || sub == 4 || sub == 5;
                m_rle = sub == 4;
                m_lz = sub == 5 || sub == 6;
                m_burst = f.Length == 6 && f[5] == 0xAA;
                m_written.Clear();
                if (m_area == AREA.PROGRAM && !m_write) writeLogs();
                m_source = area();
                if (sub == 6)
                {
                    m_source = Lz.Encode(slice(Flash, m_offset, 0x1000));
                    m_pointer = 0;
                }
                return null;
            }
            if (sub == 0x07)
                return capture(f);
            switch (sub)
            {
                case 0x10:
                    if (!m_write) return null;
                    for (int i = 2; i < f.Length; i++) m_written.Add(f[i]);
                    return null;
                case 0x11:
                    if (f.Length != 3 || m_write || m_area == AREA.NONE) return null;
                    byte[] mem = m_source;
                    int n = Math.Min(f[2], Math.Max(0, mem.Length - m_pointer));
                    var r = new byte[n + 1];
                    r[0] = 0x74;
                    Array.Copy(mem, m_pointer, r, 1, n);
                    m_pointer += n;
                    return r;
                case 0x20:
                    if (f.Length != 5 || !m_write) return null;
                    int length = (f[2] << 16) | (f[3] << 8) | f[4];
                    bool ok = length == m_written.Count && commit();
                    m_area = AREA.NONE;
                    return new byte[] { 0x74, (byte)(ok ? 1 : 0) };
            }
            return null;
        }

        private bool commit()
        {
            byte[] data = m_written.ToArray();
            if (m_rle) data = Rle.Decode(data);
            if (m_lz) data = Lz.Decode(data);
            if (data == null) return false;
            byte[] mem = area();
            if (m_area == AREA.PERSO && m_offset == 0 && data.Length > mem.Length)
                mem = Perso = new byte[data.Length];
            if (m_offset + data.Length > mem.Length) return false;
            if (m_area == AREA.PROGRAM)
                for (int i = m_offset & ~0xFFF; i < ((m_offset + data.Length + 0xFFF) & ~0xFFF); i++) mem[i] = 0xFF;
            Array.Copy(data, 0, mem, m_offset, data.Length);
            return true;
        }

        private static byte[] slice(byte[] d, int offset, int count)
        {
            var r = new byte[Math.Max(0, Math.Min(count, d.Length - offset))];
            Array.Copy(d, offset, r, 0, r.Length);
            return r;
        }

        /// <summary>Sector CRC of the Entropic family: CRC-32, polynomial 04C11DB7, MSB first, from FFFFFFFF.</summary>
        private static uint crc32Mpeg2(byte[] d)
        {
            uint c = 0xFFFFFFFF;
            foreach (byte b in d)
            {
                c ^= (uint)b << 24;
                for (int k = 0; k < 8; k++) c = (c & 0x80000000) != 0 ? c << 1 ^ 0x04C11DB7 : c << 1;
            }
            return c;
        }

        /// <summary>Sector CRC of the other families: CRC-16, polynomial 1021, MSB first, from FFFF.</summary>
        private static ushort crc16(byte[] d)
        {
            ushort c = 0xFFFF;
            foreach (byte b in d)
            {
                c ^= (ushort)(b << 8);
                for (int k = 0; k < 8; k++) c = (ushort)((c & 0x8000) != 0 ? c << 1 ^ 0x1021 : c << 1);
            }
            return c;
        }

        /// <summary>CRC-32 of the configuration image (reflected, polynomial EDB88320).</summary>
        private static uint crc32(byte[] d, int count)
        {
            uint c = 0xFFFFFFFF;
            for (int i = 0; i < count; i++)
            {
                c ^= d[i];
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? c >> 1 ^ 0xEDB88320 : c >> 1;
            }
            return ~c;
        }

        private static byte crc8(List<byte> d, int count)
        {
            int c = 0;
            for (int i = 0; i < count; i++)
            {
                c ^= d[i] << 8;
                for (int k = 0; k < 8; k++)
                {
                    if ((c & 0x8000) != 0) c ^= 0x8380;
                    c = (c << 1) & 0xFFFF;
                }
            }
            return (byte)(c >> 8);
        }

        /// <summary>
        /// dLNB update: 40 id version packets crc starts it, 41 ub… crc configures a user band, 42 id crc
        /// version crc commits when the packets arrived, the CRC-8 of their bytes (without their own
        /// CRCs) is right and the image allows dLNB updates; the bands get the new output frequency,
        /// bandwidth and transponder.
        /// </summary>
        private void dlnb(byte[] f)
        {
            var frame = new List<byte>(f);
            if (crc8(frame, f.Length - 1) != f[f.Length - 1]) return;
            if (f[0] == 0x40 && f.Length == 5)
            {
                m_dlnb.Clear();
                m_dlnbPackets = f[3];
                return;
            }
            if (m_dlnbPackets < 0) return;
            if (f[0] == 0x41)
            {
                m_dlnb.AddRange(frame.GetRange(0, f.Length - 1));
                return;
            }
            int packets = m_dlnbPackets;
            m_dlnbPackets = -1;
            m_dlnb.Add(0);
            uint boot = word(0x1C);
            if (f.Length != 5 || crc8(m_dlnb, m_dlnb.Count - 1) != f[2] || m_dlnb.Count != 7 * packets + 1 || (boot & (1u << 10)) == 0 || Perso.Length < 0x210)
                return;
            for (int p = 0; p < packets; p++)
            {
                int i = 7 * p, ub = m_dlnb[i + 1] >> 3;
                int input = ((m_dlnb[i + 1] & 7) << 8 | m_dlnb[i + 2]) + 300;
                int output = ((m_dlnb[i + 4] & 7) << 8 | m_dlnb[i + 5]) + 300;
                int sw = m_dlnb[i + 3] & 3;
                bool high = sw == 0 || sw == 1, horizontal = sw == 1 || sw == 2;
                uint freqx = word(0x18C + 4 * ub);
                uint lo = word((freqx >> 17 & 1) != 0 ? 0x18 : 0x14);
                int transponder = input + (int)(high ? lo >> 16 : lo & 0xFFFF);
                setWord(0x18C + 4 * ub, (freqx & 0x60000) | (uint)(transponder * 8) | (horizontal ? 1u << 19 : 0) | (high ? 1u << 20 : 0));
                setWord(0x4C + 4 * ub, (word(0x4C + 4 * ub) & 0xFFE00000) | (uint)((output - 300) * 8) | (uint)(m_dlnb[i + 6] & 0x7F) << 14);
            }
            setWord(0x1C, (boot & 0x00FFFFFF) | 1u << 17 | (uint)f[3] << 24);
            setWord(0x20C, crc32(Perso, 0x20C));
        }
    }
}
