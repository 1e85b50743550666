// Stand-in for the USB DiSEqC programmer box: it takes the command packets the program writes,
// keeps the box's state (supply, LNB voltage, 22 kHz, loop, timings, button, standby, a 32 KB
// EEPROM, sniffer and bootloader modes) and queues the replies the program reads. DiSEqC frames
// go on to the emulated device in Device.cs.
//
// Settings (environment): MPUSB_SUPPLY, the volts of the box's power supply (default 15), and
// MPUSB_RECEIVER, a .dsq file whose frames an emulated receiver on the bus sends, one every
// 100 ms, each time the sniffer starts (default none).
//
// Packets (both directions at most 64 bytes): C5 5A N <N command bytes> CHK, CHK being the 8-bit
// sum of every byte before it. Every reply is one packet [len][len bytes].
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace MpUsbApi
{
    public class Programmer
    {
        public const string VID_PID = "vid_04d8&pid_fc5f";
        public const string BOOT_VID_PID = "vid_04d8&pid_fc5e";
        public const int EEPROM_SIZE = 32768;

        private static Programmer s_instance = new Programmer();
        public static Programmer Instance { get { return s_instance; } }

        /// <summary>Replaces the box (and its device) by a new one, as after unplugging it.</summary>
        public static Programmer Reset()
        {
            s_instance = new Programmer();
            return s_instance;
        }

        private enum MODE { NORMAL, SNIFFER, BOOTLOADER }

        private readonly object m_lock = new object();
        private readonly Queue<byte[]> m_replies = new Queue<byte[]>();
        private MODE m_mode = MODE.NORMAL;
        private byte[] m_flash = new byte[0x8000];

        public ushort Firmware = 0x0240;
        public ushort BootloaderVersion = 0x0100;
        public double Supply = double.Parse(Environment.GetEnvironmentVariable("MPUSB_SUPPLY") ?? "15", System.Globalization.CultureInfo.InvariantCulture);
        public int Voltage = 13;
        public bool Tone;
        public bool Loop = true;
        public byte[] Timings = { 15, 15, 15, 150, 0, 15 };
        public byte Button;
        public byte Standby = 0xFF;
        public readonly byte[] Eeprom = new byte[EEPROM_SIZE];
        public string Receiver = Environment.GetEnvironmentVariable("MPUSB_RECEIVER");
        public readonly Device Device = new Device();
        /// <summary>Frames seen on the DiSEqC bus, the box's own ones included.</summary>
        public readonly List<byte[]> Bus = new List<byte[]>();

        public Programmer()
        {
            byte[] serial = System.Text.Encoding.ASCII.GetBytes("UCIIP-EMULATED01");
            Array.Copy(serial, 0, Eeprom, 0x1C08, serial.Length);
        }

        public bool Answers(string vidPid)
        {
            string wanted = m_mode == MODE.BOOTLOADER ? BOOT_VID_PID : VID_PID;
            return string.Equals(vidPid, wanted, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>LNB output: the chosen voltage while the supply is at least 10 V, else what the supply gives.</summary>
        public double LnbVoltage { get { return Voltage == 0 ? 0.0 : Supply >= 10.0 ? Voltage : Supply - 0.5; } }

        /// <summary>The receiver sends the frames of its .dsq file while the sniffer runs.</summary>
        private void receive(string dsq)
        {
            foreach (string line in File.ReadAllLines(dsq))
            {
                string hex = line.Split(';')[0].Trim();
                if (hex.Length == 0) continue;
                Thread.Sleep(100);
                if (m_mode != MODE.SNIFFER) return;
                Inject(Array.ConvertAll(hex.Split((char[])null, StringSplitOptions.RemoveEmptyEntries), t => Convert.ToByte(t, 16)));
            }
        }

        /// <summary>A receiver on the bus sends a frame; the sniffer reports it.</summary>
        private void Inject(byte[] frame)
        {
            lock (m_lock)
            {
                Bus.Add(frame);
                if (m_mode == MODE.SNIFFER) queue(frame);
                Monitor.PulseAll(m_lock);
            }
        }

        public byte[] Read(uint timeoutMs)
        {
            lock (m_lock)
            {
                if (m_replies.Count == 0)
                    Monitor.Wait(m_lock, (int)(m_mode == MODE.SNIFFER ? timeoutMs : Math.Min(timeoutMs, 20u)));
                return m_replies.Count > 0 ? m_replies.Dequeue() : null;
            }
        }

        public bool Write(byte[] packet)
        {
            lock (m_lock)
            {
                if (packet.Length < 5 || packet.Length > 64 || packet[0] != 0xC5 || packet[1] != 0x5A)
                    return true;
                int n = packet[2];
                if (n + 4 != packet.Length) return true;
                byte sum = 0;
                for (int i = 0; i < n + 3; i++) sum += packet[i];
                if (sum != packet[n + 3]) return true;
                var cmd = new byte[n];
                Array.Copy(packet, 3, cmd, 0, n);
                if (m_mode == MODE.BOOTLOADER) bootloader(cmd); else command(cmd);
                Monitor.PulseAll(m_lock);
                return true;
            }
        }

        private void queue(params byte[] data)
        {
            var packet = new byte[data.Length + 1];
            packet[0] = (byte)data.Length;
            data.CopyTo(packet, 1);
            m_replies.Enqueue(packet);
        }

        private static int raw(double volts)
        {
            return (int)Math.Round(volts * 1024.0 / (6.0 * 3.3));
        }

        private void command(byte[] c)
        {
            switch (c[0])
            {
                case 0x4C:  // 4C FLAGS DE SLEEP frame…: forward a DiSEqC frame
                    if (c.Length < 5) return;
                    var frame = new byte[c.Length - 4];
                    Array.Copy(c, 4, frame, 0, frame.Length);
                    Bus.Add(frame);
                    byte[] answer = LnbVoltage >= 12.0 ? Device.Process(frame) : null;
                    if ((c[1] & 0x08) != 0) queue(answer ?? new byte[0]);
                    break;
                case 0x46:  // firmware
                    queue((byte)Firmware, (byte)(Firmware >> 8));
                    break;
                case 0x56:  // voltages: DC in, LNB out, LNB loop
                    double lnb = LnbVoltage;
                    int[] v = { raw(Supply), raw(lnb), raw(Loop ? lnb : 0.0) };
                    queue((byte)v[0], (byte)(v[0] >> 8), (byte)v[1], (byte)(v[1] >> 8), (byte)v[2], (byte)(v[2] >> 8));
                    break;
                case 0x43:  // configuration 1..7
                    if (c.Length < 2) return;
                    switch (c[1])
                    {
                        case 1: Voltage = 0; break;
                        case 2: Voltage = 13; break;
                        case 3: Voltage = 18; break;
                        case 4: Tone = true; break;
                        case 5: Tone = false; break;
                        case 6: Loop = true; break;
                        case 7: Loop = false; break;
                    }
                    if (Voltage == 0) Device.PowerOff();
                    break;
                case 0x54:  // read timings
                    queue((byte[])Timings.Clone());
                    break;
                case 0x74:  // write timings
                    if (c.Length == 7) Array.Copy(c, 1, Timings, 0, 6);
                    break;
                case 0x53:  // status
                    queue((byte)((Voltage == 18 ? 1 : 0) | (Tone ? 2 : 0) | (Loop ? 4 : 0)), Button, Standby);
                    break;
                case 0x42:
                    if (c.Length == 2) Button = c[1];
                    break;
                case 0x41:
                    if (c.Length == 2) Standby = c[1];
                    break;
                case 0x50:  // ping
                    queue();
                    break;
                case 0x52:  // soft reset of the box
                    m_replies.Clear();
                    m_mode = MODE.NORMAL;
                    Voltage = 13; Tone = false; Loop = true;
                    break;
                case 0x45:  // EEPROM read aH aL n
                    if (c.Length != 4) return;
                    int ra = (c[1] << 8) | c[2], rn = c[3];
                    if (rn > 60 || ra + rn > EEPROM_SIZE) { queue(); return; }
                    var data = new byte[rn];
                    Array.Copy(Eeprom, ra, data, 0, rn);
                    queue(data);
                    break;
                case 0x57:  // EEPROM write aH aL data…
                    if (c.Length < 3) return;
                    int wa = (c[1] << 8) | c[2];
                    if (wa + c.Length - 3 <= EEPROM_SIZE) Array.Copy(c, 3, Eeprom, wa, c.Length - 3);
                    break;
                case 0x4E:  // sniffer on
                    m_mode = MODE.SNIFFER;
                    string dsq = Receiver;
                    if (dsq != null) new Thread(() => receive(dsq)) { IsBackground = true }.Start();
                    break;
                case 0x58:  // break: back to normal mode
                    m_mode = MODE.NORMAL;
                    m_replies.Clear();
                    break;
                case 0x55:  // enter the USB bootloader
                    m_mode = MODE.BOOTLOADER;
                    m_replies.Clear();
                    break;
            }
        }

        /// <summary>
        /// Bootloader commands: 76 version, 65 erase, 77 aH aM aL data… write, 72 aH aM aL n read,
        /// 78 leave. Erase and write answer [status], 0 meaning done.
        /// </summary>
        private void bootloader(byte[] c)
        {
            int addr = c.Length >= 4 ? (c[1] << 16) | (c[2] << 8) | c[3] : 0;
            switch (c[0])
            {
                case 0x76:
                    queue((byte)BootloaderVersion, (byte)(BootloaderVersion >> 8));
                    break;
                case 0x65:
                    for (int i = 0; i < m_flash.Length; i++) m_flash[i] = 0xFF;
                    queue(0);
                    break;
                case 0x77:
                    int n = c.Length - 4;
                    if (c.Length < 4 || addr + n > m_flash.Length) { queue(1); return; }
                    Array.Copy(c, 4, m_flash, addr, n);
                    queue(0);
                    break;
                case 0x72:
                    if (c.Length != 5 || addr + c[4] > m_flash.Length || c[4] > 60) { queue(); return; }
                    var data = new byte[c[4]];
                    Array.Copy(m_flash, addr, data, 0, data.Length);
                    queue(data);
                    break;
                case 0x78:
                    m_mode = MODE.NORMAL;
                    m_replies.Clear();
                    break;
            }
        }

        /// <summary>The program memory the bootloader wrote.</summary>
        public byte[] Flash { get { return m_flash; } }
    }
}
