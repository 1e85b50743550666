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
// masks css_default/50494/50607/map at 0x34..0x43, user bands u32 LE at 0x4C (bits 0-13
// (MHz-300)*8, 14-20 bandwidth, 21-24 group), PINs u16 LE at 0xCC (256 = none).
using System;
using System.Collections.Generic;
using System.IO;

namespace MpUsbApi
{
    public class Device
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
        private readonly List<byte> m_written = new List<byte>();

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
        }

        private static uint number(string s, uint dflt)
        {
            if (string.IsNullOrEmpty(s)) return dflt;
            if (s.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) return Convert.ToUInt32(s.Substring(2), 16);
            return uint.Parse(s);
        }

        public void PowerOff()
        {
            InUse = 0;
            m_area = AREA.NONE;
        }

        private uint word(int offset)
        {
            if (offset + 4 > Perso.Length) return 0;
            return (uint)(Perso[offset] | Perso[offset + 1] << 8 | Perso[offset + 2] << 16 | Perso[offset + 3] << 24);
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
                    return checksummed(f) ? crcReply(be(Firmware)) : null;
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
                    Resets++;
                    PowerOff();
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

        /// <summary>EN50494: E0 10 5A|5C ub<<5|pos<<4|pol<<3|T10..8 T7..0 (+PIN).</summary>
        private byte[] channelChangeI(byte[] f)
        {
            int ub = f[3] >> 5;
            int t = ((f[3] & 7) << 8) | f[4];
            Switches[ub] = (byte)((f[3] >> 3) & 3);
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
                return null;
            }
            switch (sub)
            {
                case 0x10:
                    if (!m_write) return null;
                    for (int i = 2; i < f.Length; i++) m_written.Add(f[i]);
                    return null;
                case 0x11:
                    if (f.Length != 3 || m_write || area() == null) return null;
                    byte[] mem = area();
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
            Array.Copy(data, 0, mem, m_offset, data.Length);
            return true;
        }
    }
}
