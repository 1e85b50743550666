// Stand-in device, self-test part: burn-in, long-term log and spectrum capture, computed from the
// device's own state (temperature, user bands in use, resets); the burn-in warms the device by
// one degree per active channelizer over its first ten minutes. Its clock runs fast: each real
// second counts as one burn-in minute and as one hour of the long-term log.
//
// Burn-in sector: header [status, command, duration high, duration low] twice (status bit 0 set,
// 1 completed, 2 failed, 7 not yet started), then one sample a minute [temperature, inverter bits:
// one cleared per reboot that minute]. Long-term log sectors: header [hours 17..10, hours 9..2,
// hours 1..0 | Tmin code 6..1, Tmin code 0 | Tmax code] (code = (°C + 54) / 2), then one sample
// an hour [code << 1 | channelizers bit 4, channelizers 3..0 << 4 | one cleared monitor bit per
// reset]; sectors not yet reached carry the current hour and no samples. Erased bytes (FF FF) end
// the samples.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace MpUsbApi
{
    public partial class Device
    {
        private const int LTL_SAMPLES = (0x1000 - 8) / 2;

        private readonly Stopwatch m_clock = new Stopwatch();
        private long m_ticks;
        private byte m_burnInStatus, m_burnInCommand;
        private int m_burnInDuration, m_burnInReboots, m_minuteReboots, m_hourResets;
        private bool m_burnInEver;
        private readonly List<byte> m_burnIn = new List<byte>();
        private readonly List<byte> m_ltl = new List<byte>();
        private byte[] m_capture = new byte[0];
        private byte[] m_captureFrame;
        private int m_captures;

        private static int bits(uint v)
        {
            int n = 0;
            for (; v != 0; v >>= 1) n += (int)(v & 1);
            return n;
        }

        private static byte code(int celsius)
        {
            return (byte)Math.Max(0, Math.Min(127, (celsius + 54) / 2));
        }

        /// <summary>Lets the clock's elapsed seconds go by: burn-in minutes and log hours.</summary>
        private void advance()
        {
            long now = m_clock.ElapsedMilliseconds / 1000;
            for (; m_ticks < now; m_ticks++)
            {
                if ((m_burnInStatus & 0x83) == 0x01)
                {
                    int minute = m_burnIn.Count / 2;
                    uint mask = (m_burnInCommand & 0x18) == 0x08 ? 1u << (minute % 8) : 0xFFu;
                    m_burnIn.Add((byte)(sbyte)(Temperature + bits(mask) * Math.Min(minute + 1, 10) / 10));
                    m_burnIn.Add((byte)(0xFF & ~((1 << Math.Min(m_minuteReboots, 8)) - 1)));
                    m_minuteReboots = 0;
                    if (minute + 1 >= m_burnInDuration)
                        m_burnInStatus = (byte)((m_burnInStatus & ~0x01) | 0x02);
                }
                if (m_ltl.Count < 2 * LTL_SAMPLES * LtlSectors)
                {
                    int channelizers = bits(InUse);
                    m_ltl.Add((byte)(code(Temperature + 2 * channelizers) << 1 | (channelizers >> 4 & 1)));
                    m_ltl.Add((byte)((channelizers & 0x0F) << 4 | (0x0F & ~((1 << Math.Min(m_hourResets, 4)) - 1))));
                    m_hourResets = 0;
                }
            }
        }

        private void reboot()
        {
            Resets++;
            m_hourResets++;
            if ((m_burnInStatus & 0x01) == 0) return;
            if ((m_burnInStatus & 0x80) != 0)
                m_burnInStatus &= 0x7F;
            else
            {
                m_minuteReboots++;
                if (++m_burnInReboots > m_burnInCommand >> 5)
                    m_burnInStatus = (byte)((m_burnInStatus & ~0x01) | 0x04);
            }
        }

        /// <summary>B6: command bit 0 starts (bit 1: at the next boot) or stops the burn-in.</summary>
        private byte[] burnInRun(byte command, int duration)
        {
            if ((command & 0x01) != 0)
            {
                m_burnInEver = true;
                m_burnInCommand = command;
                m_burnInDuration = duration;
                m_burnInReboots = m_minuteReboots = 0;
                m_burnIn.Clear();
                m_burnInStatus = (byte)(0x01 | ((command & 0x02) != 0 ? 0x80 : 0));
            }
            else
                m_burnInStatus &= 0x7E;
            return new byte[] { 0xAE };
        }

        private byte[] burnInStatus()
        {
            int minutes = m_burnIn.Count / 2;
            return crcReply(m_burnInStatus, (byte)(m_burnInReboots >> 8), (byte)m_burnInReboots, (byte)(minutes >> 8), (byte)minutes);
        }

        private void range(int from, int to, out byte tmin, out byte tmax)
        {
            tmin = 127;
            tmax = 0;
            for (int i = from; i < to; i += 2)
            {
                byte c = (byte)(m_ltl[i] >> 1);
                tmin = Math.Min(tmin, c);
                tmax = Math.Max(tmax, c);
            }
            if (from >= to) tmin = tmax = code(Temperature);
        }

        private byte[] ltlStatus()
        {
            int hours = m_ltl.Count / 2;
            byte tmin, tmax;
            range(0, m_ltl.Count, out tmin, out tmax);
            return crcReply((byte)(Resets >> 16), (byte)(Resets >> 8), (byte)Resets, (byte)(hours >> 16), (byte)(hours >> 8), (byte)hours, tmin, tmax);
        }

        /// <summary>Writes the burn-in and long-term log sectors from the state, before they are read.</summary>
        private void writeLogs()
        {
            if (m_burnInEver)
            {
                int b = BurnInSector;
                for (int i = 0; i < 0x1000; i++) Flash[b + i] = 0xFF;
                byte[] header = { m_burnInStatus, m_burnInCommand, (byte)(m_burnInDuration >> 8), (byte)m_burnInDuration };
                header.CopyTo(Flash, b);
                header.CopyTo(Flash, b + 4);
                m_burnIn.CopyTo(0, Flash, b + 8, Math.Min(m_burnIn.Count, 0x1000 - 8));
            }
            for (int k = 0; k < LtlSectors; k++)
            {
                int s = LtlSector + 0x1000 * k, from = 2 * LTL_SAMPLES * k, to = Math.Min(m_ltl.Count, from + 2 * LTL_SAMPLES);
                for (int i = 0; i < 0x1000; i++) Flash[s + i] = 0xFF;
                int hours = Math.Min(from, m_ltl.Count) / 2;
                byte tmin, tmax;
                range(from, to, out tmin, out tmax);
                Flash[s] = (byte)(hours >> 10);
                Flash[s + 1] = (byte)(hours >> 2);
                Flash[s + 2] = (byte)((hours & 3) << 6 | tmin >> 1);
                Flash[s + 3] = (byte)((tmin & 1) << 7 | tmax);
                if (to > from) m_ltl.CopyTo(from, Flash, s + 8, to - from);
            }
        }

        /// <summary>
        /// A capture at the input the run frame chose: flags (bit 0 high band, 1 horizontal, 2-3
        /// position), start and stop MHz in 12 bits each, samples/16-1. The satellite at positions A to
        /// C has a carrier every 38 MHz (offset by polarisation, position and band), D none; the noise
        /// floor changes from one capture to the next.
        /// </summary>
        private byte[] spectrum(byte[] run)
        {
            int flags = run[2], start = run[3] << 4 | run[4] >> 4, stop = (run[4] & 0x0F) << 8 | run[5], n = (run[6] + 1) << 4;
            int position = flags >> 2 & 3, first = 970 + 19 * (flags >> 1 & 1) + 7 * position + 11 * (flags & 1);
            var samples = new byte[n];
            uint seed = (uint)(m_captures * 7919 + 17);
            for (int i = 0; i < n; i++)
            {
                int f = start + (stop - start) * i / Math.Max(1, n - 1);
                seed = seed * 1103515245 + 12345;
                int level = 40 + (int)(seed >> 16) % 6;
                int d = ((f - first) % 38 + 38) % 38, distance = Math.Min(d, 38 - d);
                if (position != 3 && f > first - 19)
                    level += distance < 14 ? 35 : distance < 17 ? 15 : 0;
                samples[i] = (byte)level;
            }
            m_captures++;
            return samples;
        }

        /// <summary>
        /// 7F 07 run (7 bytes) captures, 7F 07 80|mask enters the capture for reading (packed when the
        /// mask is not 0), 7F 07 A0|mask captures again and offers the packed byte-wise difference.
        /// </summary>
        private byte[] capture(byte[] f)
        {
            if (f.Length == 7)
            {
                m_captureFrame = (byte[])f.Clone();
                m_capture = spectrum(f);
                return new byte[] { 0x74 };
            }
            if (f.Length != 3) return null;
            m_area = AREA.CAPTURE;
            m_write = false;
            m_pointer = 0;
            if ((f[2] & 0xF8) == 0xA0)
            {
                if (m_captureFrame == null) return null;
                byte[] again = spectrum(m_captureFrame), diff = new byte[again.Length];
                for (int i = 0; i < diff.Length; i++) diff[i] = (byte)(again[i] - m_capture[i]);
                m_capture = again;
                m_source = Lz.Encode(diff);
                return new byte[] { 0xAE };
            }
            m_source = (f[2] & 7) == 0 ? m_capture : Lz.Encode(m_capture);
            return (f[2] & 7) == 0 ? null : new byte[] { 0x74 };
        }
    }
}
