/*
 * Defines command frames for a device protocol. Most classes pass a display name, a command byte
 * and send and reply sizes to their base constructor. They expose request bytes as properties over
 * m_frame.send and override check_answer to validate a reply and unpack its fields. Static
 * fromArray methods recognise a raw byte array as a given frame by probing it.
 * CSelladorFilter.fromArray drives a header, writes, footer sequence whose running length and sum
 * live in static Unicable fields, so the three steps must arrive in that order.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;

/// <summary>
/// Base for the upload and unlock frames; it prefixes the display name with "[Sellador] " and,
/// unless a subclass overrides check_answer, accepts any reply.
/// </summary>
internal class CSelladorFilter : CUnicableII
{
    protected static int MAX_FRAME_LENGTH = 32;

    protected CSelladorFilter(string name, byte cmd, int sendMax, int rcvMax)
        : base("[Sellador] " + name, cmd, sendMax, rcvMax)
    {
        Support[(OS) OperatingSystemId.PIC12] = 33620236;
        // Plain assignment rather than OR, so subclasses add their own bits with |= after this
        // constructor has run.
        m_flag = 0x20000;
        m_frame.toggle = false;
        m_frame.retry = false;
        m_frame.receive = 0;
    }

    protected override int check_answer(byte[] answer)
    {
        // Returns 0 for every reply, including null, so these frames never fail on the answer
        // unless a subclass overrides this.
        return 0;
    }

    /// <summary>
    /// Picks the frame type from the first byte: 0xA6 footer, 0xA5 write, 0xA4 header; returns null
    /// for an empty array, an unknown command or a failed probe.
    /// </summary>
    public static CSelladorFilter fromArray(byte[] data)
    {
        int i;

        int max = data.Length;
        if (max < 1) return null;

        byte cmd = data[0];
        if (cmd == 0xA6)
        {
            // The footer needs only the command byte, so it is tried before the two-byte minimum
            // check below.
            CMxlConfigFooter footer = new CMxlConfigFooter();
            if (footer.probe(data, 1, 1))
            {
                // The footer is accepted only when the sum accumulated over all writes equals the
                // checksum recorded from the header; otherwise the code falls through and returns
                // null.
                if (Unicable.NvramMxlSum32 == Unicable.NvramMxlSum)
                    return footer;
            }
        }

        if (max < 2) return null;
        if (cmd == 0xA5)
        {
            // The write frame is sized to the whole input array, so its Length is the input length
            // minus the command byte.
            CMxlConfigWrite write = new CMxlConfigWrite(max);
            if (write.probe(data, 1, 1))
            {
                // Adds this write's payload length and byte sum to the running totals that the
                // footer check compares against the header checksum.
                Unicable.NvramMxlLength += write.Length;
                for (i = 0; i < write.Length; ++i)
                {
                    // Skips send[0], the command byte, so only payload bytes are summed; this is
                    // the same as reading write[i] through the Data indexer.
                    Unicable.NvramMxlSum += write.m_frame.send[i + 1];
                }
                return write;
            }
        }

        if (cmd == 0xA4)
        {
            // Built from an empty array only so that the probe has a header instance to fill; the
            // header's own length and checksum fields come from the probed bytes.
            CMxlConfigHeader header = new CMxlConfigHeader(new byte[] 
			{
				 
			});
            if (header.probe(data, 1, 1))
            {
                // A header starts a new sequence, so the running length and sum are reset and the
                // header checksum becomes the expected total for the footer.
                Unicable.NvramMxlLength = 0;
                Unicable.NvramMxlSum = 0;
                Unicable.NvramMxlSum32 = header.Checksum;
                return header;
            }
        }

        return null;
    }
}

/// <summary>
/// Fixed unlock frame with command 0xA2 whose five payload bytes are set in the constructor; it
/// expects no reply data.
/// </summary>
internal class CMxlUnlock : CSelladorFilter
{
    public CMxlUnlock()
        : base("Enter Secret Mode", 0xA2, 6, 0)
    {
        m_frame.send[1] = 0x55;
        m_frame.send[2] = 0xAA;
        m_frame.send[3] = 0x55;
        m_frame.send[4] = 0xAA;
        m_frame.send[5] = 0xA0;
    }

    public static CMxlUnlock fromArray(byte[] data)
    {
        CMxlUnlock unlock = new CMxlUnlock();
        // Probes with the full send length, so the input must carry the same fixed bytes to be
        // recognised.
        if (unlock.probe(data, unlock.m_frame.send.Length, 3))
        {
            return unlock;
        }
        return null;
    }
}

/// <summary>
/// Header frame that announces an upload: a block size, a derived block count, the total data
/// length and a 16-bit sum of the data.
/// </summary>
internal class CMxlConfigHeader : CSelladorFilter
{
    public CMxlConfigHeader(byte[] data)
        : base("Config Header", 0xA4, 7, 0)
    {
        m_flag |= 0x1;
        m_frame.init = true;
        int i;
        ushort checksum = 0;
        int max = data.Length;
        for (i = 0; i < max; ++i)
        {
            // The ushort sum wraps modulo 65536, for example 300 bytes of 0xFF give 76500, stored
            // as 10964 (0x2AD4).
            checksum += data[i];
        }
        // send[1] holds the block size, 32; Frames treats one byte of each 32-byte block as
        // overhead, leaving 31 data bytes per block.
        m_frame.send[1] = 32;
        // Block count minus one, from whole 31-byte blocks: a 62-byte input gives 62 / 31 - 1 = 1.
        m_frame.send[2] = (byte) ((max / 31) - 1);
        // Length and checksum are stored big-endian, high byte first, in send[3..4] and
        // send[5..6].
        m_frame.send[3] = (byte) (max >> 8);
        m_frame.send[4] = (byte) max;
        m_frame.send[5] = (byte)(checksum >> 8);
        m_frame.send[6] = (byte)checksum;
    }

    public int Frames
    {
        get
        {
            // Ceiling division of Length by (block size - 1); with block size 32 this is (Length +
            // 30) / 31, so 62 bytes give 2 frames and 63 give 3.
            return ((m_frame.send[1] + this.Length - 2) / (m_frame.send[1] - 1));
        }
    }

    public ushort Length
    {
        get
        {
            byte[] send = m_frame.send;
            // Reassembles the big-endian length written by the constructor, or by the probe when
            // the frame was parsed from an array.
            return (ushort)((send[3] << 8) | send[4]);
        }
    }

    public ushort Checksum
    {
        get
        {
            byte[] send = m_frame.send;
            return (ushort)((send[5] << 8) | send[6]);
        }
    }
}

/// <summary>
/// Data frame of an upload; its size is whatever the caller passes, and fromArray passes the full
/// input length.
/// </summary>
internal class CMxlConfigWrite : CSelladorFilter
{
    public CMxlConfigWrite(int len)
        : base("Config Write", 0xA5, len, 0)
    {
        m_flag |= 0x4;
    }

    public ushort Length
    {
        get
        {
            // Excludes the command byte at send[0].
            return (ushort)(m_frame.send.Length - 1);
        }
    }

    /// <summary>
    /// Zero-based view of the payload: index 0 reads send[1], so valid indexes run from 0 to Length
    /// - 1.
    /// </summary>
    [IndexerName("Data")]
    public byte this[int index]
    {
        get
        {
            return m_frame.send[index + 1];
        }
    }
}

/// <summary>
/// Closing frame of an upload; it expects a one-byte reply and marks the frame as terminating.
/// </summary>
internal class CMxlConfigFooter : CSelladorFilter
{
    public CMxlConfigFooter()
        : base("Config Footer", 0xA6, 1, 1)
    {
        m_flag |= 0x8;
        m_frame.term = true;
        m_frame.sleep = 1;
    }

    protected override int check_answer(byte[] answer)
    {
        // Only a single-byte reply equal to 0xAE succeeds; null, a wrong length or any other byte
        // returns -1.
        if (answer != null)
        {
            if (answer.Length == 1)
            {
                if (((answer[0] == 0xAE)))
                {
                    // Clears the frame timeout once the expected reply has arrived.
                    m_frame.timeout = 0;
                    return 0;
                }
            }
        }
        return -1;
    }
}

internal class CNvramCodeRelocate : CCrcFrame
{
    /// <summary>
    /// Probes the first two bytes of the input, so the command matches whatever CRC value follows
    /// in the input.
    /// </summary>
    public static CNvramCodeRelocate fromArray(byte[] data)
    {
        CNvramCodeRelocate relocate = new CNvramCodeRelocate(0);
        if (relocate.probe(data, 2, 3))
        {
            return relocate;
        }
        return null;
    }

    public CNvramCodeRelocate(uint crc)
        : base("Code Relocate", 0xA7, 4, 4)
    {
        Support[(OS) OperatingSystemId.PIC18] = 20;
        m_flag |= 0x10000;
        m_frame.sleep = 8;
        this.CRC = crc;
    }

    /// <summary>
    /// A 4-byte reply starting with 0xBF clears the timeout and fails with -1 (~0) only when
    /// answer[2] is 0; any other reply, including null, returns 0.
    /// </summary>
    protected override int check_answer(byte[] answer)
    {
        if (answer != null)
        {
            if (answer.Length == 4)
            {
                if (((answer[0] == 0xBF)))
                {
                    m_frame.timeout = 0;
                    int ret = 0;
                    if (answer[2] == 0)
                        ret = ~ret;
                    return ret;
                }
            }
        }

        return 0;
    }

    [Category("Properties")]
    public uint CRC
    {
        get
        {
            byte[] send = m_frame.send;
            // Big-endian read of send[2..5]; the CRC 0x12345678 is held as 12 34 56 78.
            return (uint)(((((send[2] << 8) | send[3]) << 8) | send[4]) << 8) | send[5];
        }
        set
        {
            // Splits the value high byte first so that the getter above reads it back unchanged.
            this.setDataBuffer(new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
        }
    }
}

/// <summary>
/// Requests a flash CRC for one sector (0x00 to 0xFE) or, with 0xFF, for the whole flash; a 16-bit
/// or a 32-bit result is accepted.
/// </summary>
internal class CNvramCrc : CCrcFrame
{
    public static int SECTOR_MIN = 0x00;
    public static int SECTOR_MAX = 0xFE;
    public static int WHOLE_FLASH = 0xFF;

    protected uint m_crc = 0;

    public CNvramCrc()
        : base("Get Flash CRC", 0xA8, 7)
    {
        // Assigned rather than ORed, replacing whatever flag value the base constructor set.
        m_flag = 0x10000;
        Sector = 0;
    }

    public static CNvramCrc fromArray(byte[] data)
    {
        CNvramCrc crc = new CNvramCrc();
        if (crc.probe(data, 2, 3))
        {
            return crc;
        }
        return null;
    }

    [Category("Properties")]
    public int Sector
    {
        get
        {
            return m_frame.send[2];
        }
        set
        {
            // 0xFF is passed through unchanged; negatives become 0 and other values are capped at
            // 0xFE, so 300 becomes 0xFE while 255 stays 0xFF.
            if (value == 0xFF)
            {
            }
            else if (value < 0)
            {
                value = 0;
            }
            else
            {
                value = ((value <= 0xFE) ? value : 0xFE);
            }
            m_frame.send[2] = (byte)value;
            base.setDataBuffer(null);
        }
    }

    [Browsable(false)]
    public uint CRC
    {
        get
        {
            return (uint)m_crc;
        }
    }

    [DisplayName("CRC")]
    [Category("Response")]
    public string Hex
    {
        get
        {
            // Uppercase hex with no leading zeros, so a 16-bit result 0x00AB shows as "AB".
            return (m_crc).ToString("X");
        }
    }

    protected override int check_answer(byte[] answer)
    {
        // When flag bit 0x4000 is set, the reply is not parsed and m_crc keeps its previous value.
        if ((m_flag & 0x4000) != 0)
        {
            return 0;
        }

        int ret = base.check_answer(answer);
        // Cleared before parsing, so a failed reply or an unexpected shape leaves CRC at 0 while
        // ret is still returned.
        m_crc = 0;
        if (ret == 0)
        {
            // answer[1] is the reply length byte: a value of 7 carries a 32-bit CRC in
            // answer[2..5] and 5 a 16-bit CRC in answer[2..3], read big-endian.
            byte id = answer[1];
            if ((id == 0x07) && (answer.Length == 7))
            {
                m_crc = (uint)((((answer[2] << 8 | answer[3]) << 8 | answer[4]) << 8) | answer[5]);
            }
            else if ((id == 0x05) && (answer.Length == 5))
            {
                m_crc = (uint) ((answer[2] << 8) | answer[3]);
            }
        }
        return ret;
    }
}

/// <summary>
/// Sector CRC request that also carries the expected CRC and compares it with the reply.
/// </summary>
internal class CSectorCrcChecker : CNvramCrc
{
    protected uint m_properCRC;

    public CSectorCrcChecker(uint properCRC, int sectorIdx)
    {
        m_properCRC = properCRC;
        this.Name = "SectorCrcChecker";
        // Goes through the Sector setter, so the index is clamped the same way as in CNvramCrc.
        Sector = sectorIdx;
    }
    public override string ToString()
    {
        // Formats the sector as two hex digits and the expected CRC with at least four, so a
        // 32-bit value prints in full.
        return String.Format("[Proprietary] SectorCrcChecker idx: 0x{0:X2}, crc: 0x{1:X4}",
            Sector, m_properCRC);
    }

    protected override int check_answer(byte[] answer)
    {
        int ret = base.check_answer(answer);
        if (ret == 0)
        {
            // On a successful reply whose CRC equals the expected value, Next is set to null; on a
            // mismatch or a failed reply Next is left unchanged.
            if (base.CRC == m_properCRC)
            {
                this.Next = null;
            }
        }
        return ret;
    }
}

/// <summary> Reset the device.
/// </summary>
public class CFrameReset : CCrcFrame
{
    public static CFrameReset fromArray(byte[] data)
    {
        CFrameReset reset = new CFrameReset();
        // Probes the full send length, so the input must also contain the same four payload bytes.
        if (reset.probe(data, reset.m_frame.send.Length, 1))
        {
            return reset;
        }
        return null;
    }

    public CFrameReset()
        : base("Reset Device", 0xAA, 4, 1)
    {
        Support[(OS)OperatingSystemId.PIC12] = 33620236;
        Support[(OS)OperatingSystemId.PIC16] = (1 << 3);
        Support[(OS)OperatingSystemId.PIC18] = (3 << 18);
        Support[(OS)OperatingSystemId.Proprietary] = 1;
        // Sets a sleep of 2 and the toggle flag on this frame, together with the added flag bits.
        m_frame.sleep = 2;
        m_frame.toggle = true;
        m_flag |= 0x10080;
        this.setDataBuffer(new byte[] { 0xDE, 0xAD, 0xBE, 0xEF });
    }

    protected override int check_answer(byte[] answer)
    {
        // The reply is checked only as an acknowledgement.
        return (check_ack(answer));
    }
}

/// <summary> Control the AGC Chain.
/// </summary>
public class CFrameAgc : CCrcFrame
{
    /// <summary>
    /// All AGC frames use command 0xAB; the cmd parameter here becomes the first payload byte, not
    /// the frame command, and sub becomes the third.
    /// </summary>
    protected CFrameAgc(string name, byte cmd, byte sub)
        : base("[AGC] " + name, 0xAB, 3, 0)
    {
        m_flag = 0x1000;
        this.setDataBuffer(new byte[] { cmd, 0, sub });
    }
}

public class CFrameAgcRestore : CFrameAgc
{
    /// <summary>
    /// Each subclass differs only in the first and third payload bytes passed to CFrameAgc.
    /// </summary>
    public CFrameAgcRestore() : base("AGC Restore", 0x00, 0x40) { }
}

public class CFrameAgcAnalogEmulation : CFrameAgc
{
    public CFrameAgcAnalogEmulation() : base("AGC Analog Emulation", 0x01, 0x00) { }
}

public class CFrameAgcFreezeOverall : CFrameAgc
{
    public CFrameAgcFreezeOverall() : base("AGC Freeze Overall Chain", 0x02, 0x01) { }
}

public class CFrameAgcAutomatic : CFrameAgc
{
    public CFrameAgcAutomatic() : base("AGC Automatic", 0x03, 0x02) { }
}

public class CFrameAgcFreezeInternal : CFrameAgc
{
    public static int GAIN_MAX = 40;
    public static int GAIN_MIN = -20;

    public CFrameAgcFreezeInternal() : base("AGC Freeze Internal", 0x04, 0x00) { }
    [Category("Properties")]
    [Description("Value from -20dB to +40dB (with a 5dB step)")]
    public int Gain
    {
        // send[4] is the third payload byte, which the constructor sets to 0, so Gain reads (0 -
        // 4) * 5 = -20 until it is set.
        get { return (m_frame.send[4] - 4) * 5; }
        set
        {
            // Clamps to -20 to 40; values between the 5 dB steps round down, for example 7 stores
            // (27 / 5) = 5 and reads back as 5.
            if (value < -20)
            {
                value = -20;
            }
            else
            {
                value = ((value <= 40) ? value : 40);
            }
            // Maps -20..40 onto 0..12: 40 stores 12, and the getter returns (12 - 4) * 5 = 40.
            m_frame.send[4] = (byte)((value + 20) / 5);
            setDataBuffer(null);
        }
    }
}

/// <summary> Query software version.
/// </summary>
public class CFrameGetSwVersion : CCrcFrame
{
    protected byte[] m_version = null;

    public static CFrameGetSwVersion fromArray(byte[] data)
    {
        CFrameGetSwVersion swv = new CFrameGetSwVersion();
        if (swv.probe(data, swv.m_frame.send.Length, 1))
        {
            return swv;
        }
        return null;
    }

    public CFrameGetSwVersion()
        : base("Get Software Version", 0xB0, 7)
    {
        Support[(OS)OperatingSystemId.PIC16] = 8;
        Support[(OS)OperatingSystemId.PIC18] = (3 << 18);
        Support[(OS)OperatingSystemId.Proprietary] = 1;
        Support[(OS)OperatingSystemId.PIC12] = 33620236;
        m_flag = 0x10000;
    }

    [Browsable(false)]
    public uint Version
    {
        get
        {
            byte[] version = m_version;
            if (version == null)
                return (uint)0;
            // Big-endian join of the four version bytes; before a successful reply m_version is
            // null and Version is 0.
            return (uint)((((version[0] << 8 | version[1]) << 8 | version[2]) << 8) | version[3]);
        }
    }

    [DisplayName("Version")]
    [Category("Response")]
    public string Dec
    {
        get
        {
            // Formats the stored version bytes with '.' as the separator.
            return CStringConverter.firmware(m_version, '.');
        }
    }

    protected override int check_answer(byte[] answer)
    {
        int ret = base.check_answer(answer);
        // Cleared first, so a failed reply leaves Version at 0.
        m_version = null;
        if (ret == 0)
        {
            // Copies answer[2..5] into a new array rather than keeping a reference to the reply
            // buffer.
            m_version = new byte[] { answer[2], answer[3], answer[4], answer[5] };
        }

        return ret;
    }
}

/// <summary> Query customer serial version-1.
/// </summary>
public class CFrameGetCustSerial1 : CCrcFrame
{
    protected byte[] m_data = null;

    public CFrameGetCustSerial1()
        : base("Get Customer Serial Version-1", 0xB1, 11)
    {
        Support[(OS)OperatingSystemId.PIC16] = 11;
        Support[(OS)OperatingSystemId.PIC18] = (7 << 17);
        Support[(OS)OperatingSystemId.Proprietary] = 1;
        Support[(OS)OperatingSystemId.PIC12] = 33620236;
        m_flag = 0x10000;
    }

    [Category("Response")]
    [DisplayName("Data")]
    public string Hex
    {
        get
        {
            byte[] data = m_data;
            if (data != null)
            {
                return CStringConverter.ToHex(data, data.Length);
            }
            return "";
        }
    }

    protected override int check_answer(byte[] answer)
    {
        int ret = base.check_answer(answer);
        // Stays null on a failed reply, so Hex then returns an empty string instead of earlier
        // data.
        byte[] data = null;
        if (ret == 0)
        {
            data = getDataBuffer(answer);
        }
        m_data = data;
        return ret;
    }
}

/// <summary> Query customer serial version-2.
/// </summary>
public class CFrameGetCustSerial2 : CCrcFrame
{
    protected byte[] m_data = null;

    public CFrameGetCustSerial2()
        : base("Get Customer Serial Version-2", 0xB2, 11)
    {
        Support[(OS)OperatingSystemId.PIC16] = 11;
        Support[(OS)OperatingSystemId.PIC18] = (7 << 17);
        Support[(OS)OperatingSystemId.Proprietary] = 1;
        Support[(OS)OperatingSystemId.PIC12] = 33620236;
        m_flag = 0x10000;
    }

    [Category("Response")]
    [DisplayName("Data")]
    public string Hex
    {
        get
        {
            byte[] data = m_data;
            if (data != null)
            {
                return CStringConverter.ToHex(data, data.Length);
            }
            return "";
        }
    }

    protected override int check_answer(byte[] answer)
    {
        int ret = base.check_answer(answer);
        // Same handling as the version-1 query: the stored data is replaced on every reply and
        // left null when the check fails.
        byte[] data = null;
        if (ret == 0)
        {
            data = getDataBuffer(answer);
        }
        m_data = data;
        return ret;
    }
}

/// <summary> Write the customer serial version-1 into NVRAM.
/// </summary>
public class CFrameSetCustSerial1 : CCrcFrame
{
    public CFrameSetCustSerial1()
        : base("Set Customer Serial Version-1", 0xB3, 8, 1)
    {
        Support[(OS)OperatingSystemId.PIC16] = 11;
        Support[(OS)OperatingSystemId.PIC18] = (7 << 17);
        Support[(OS)OperatingSystemId.Proprietary] = 1;
        Support[(OS)OperatingSystemId.PIC12] = 33620236;
        m_flag = 0x10000;
    }

    [Category("Properties")]
    public byte[] Data
    {
        get
        {
            // Reads the payload back out of the request buffer.
            return getDataBuffer(m_frame.send);
        }
        set
        {
            setDataBuffer(value);
        }
    }

    protected override int check_answer(byte[] answer)
    {
        return (check_ack(answer));
    }
}

/// <summary> Write the customer serial version-2 into NVRAM.
/// </summary>
public class CFrameSetCustSerial2 : CCrcFrame
{
    public CFrameSetCustSerial2()
        : base("Set Customer Serial Version-2", 0xB4, 8, 1)
    {
        Support[(OS)OperatingSystemId.PIC16] = 11;
        Support[(OS)OperatingSystemId.PIC18] = (7 << 17);
        Support[(OS)OperatingSystemId.Proprietary] = 1;
        Support[(OS)OperatingSystemId.PIC12] = 33620236;
        m_flag = 0x10000;
    }

    [Category("Properties")]
    public byte[] Data
    {
        get
        {
            return getDataBuffer(m_frame.send);
        }
        set
        {
            setDataBuffer(value);
        }
    }

    protected override int check_answer(byte[] answer)
    {
        return (check_ack(answer));
    }
}

public class CFrameTuneAllUB : CCrcFrame
{
    public CFrameTuneAllUB()
        : base("Tune All User Bands", 0xB5, 3, 1)
    {
        Support[(OS)OperatingSystemId.PIC16] = 11;
        Support[(OS)OperatingSystemId.PIC18] = (1 << 20);
        Support[(OS)OperatingSystemId.Proprietary] = 1;
        // Frequency is set before Port because each setter rewrites all three payload bytes and
        // copies the other field's current bytes.
        this.Frequency = 0;
        this.Port = 0;
    }

    [Category("Properties")]
    [Description("Value stored on 16 bits")]
    public int Frequency
    {
        get
        {
            byte[] send = m_frame.send;
            // Big-endian 16-bit value in send[2..3].
            return ((send[2] << 8) | send[3]);
        }
        set
        {
            // Only the upper bound is clamped, to 0xFFFF; the port byte in send[4] is copied into
            // the new payload unchanged.
            value = ((value <= 0xFFFF) ? value : 0xFFFF);
            this.setDataBuffer(new byte[]
			{
				 (byte) (value >> 8), (byte) value, m_frame.send[4]
			});
        }
    }

    [Category("Properties")]
    [Description("Value in range 0-5")]
    public uint Port
    {
        get
        {
            return (uint)m_frame.send[4];
        }
        set
        {
            // Values above 5 become 5; the frequency bytes are kept as they are.
            value = ((value <= 5) ? value : 5);
            this.setDataBuffer(new byte[]
			{
				 m_frame.send[2], m_frame.send[3], (byte) value
			});
        }
    }

    protected override int check_answer(byte[] answer)
    {
        return (check_ack(answer));
    }
}

/// <summary> Control the NVRAM Burn In.
/// </summary>
public class CNvramBurnInRun : CCrcFrame
{
    /// <summary>
    /// Limits used by the setters below: errors 0 to 7, and duration 1 to 2000 minutes.
    /// </summary>
    public static int TEMPERATURE_MIN = -128; // Min temperature value
    public static int TEMPERATURE_MAX = 127; // Max temperature value
    public static int ERROR_MIN = 0; // Minimum number of the BurnIn test errors
    public static int ERROR_MAX = 7; // Maximum number of the BurnIn test errors
    public static int DURATION_MIN = 1; // Minimum duration time value
    public static int DURATION_MAX = 2000; // Maximum duration time value

    /// <summary> 
    /// <para>Define the Burn In pattern.</para>
    /// </summary>
    public enum PATTERN : byte
    {
        /// <summary>
        /// Pattern values sit in bits 3 and 4 of send[3], hence the shift by 3.
        /// </summary>
        COUNTINUOUSLY = (0 << 3),
        SEQUENCE = (1 << 3),
        INVALID_1 = (2 << 3),
        INVALID_2 = (3 << 3),
    };

    public CNvramBurnInRun()
        : base("Burn In Run", 0xB6, 4, 1)
    {
        Support[(OS)OperatingSystemId.PIC16] = (1 << 4);
        // Fixed first payload byte; the options are packed into send[3] and the duration into
        // send[4..5].
        m_frame.send[2] = 0x5a;
    }

    [Description("Start/Stop Burn In Mode")]
    [Category("Properties")]
    public bool Run
    {
        get
        {
            // Option bits in send[3]: bit 0 Run, bit 1 Delay, bit 2 Halt, bits 3-4 Pattern, bits
            // 5-7 Error.
            return ((m_frame.send[3] & 0x01) != 0);
        }
        set
        {
            if (value)
                m_frame.send[3] |= 0x01;
            else
                m_frame.send[3] &= unchecked((byte)~0x01);
            setDataBuffer(null);
        }
    }

    [Category("Properties")]
    [Description("Start Burn In on next boot")]
    public bool Delay
    {
        get
        {
            return (((m_frame.send[3] & 0x02) >> 1) != 0x00);
        }
        set
        {
            if (value)
                m_frame.send[3] |= 0x02;
            else
                m_frame.send[3] &= unchecked((byte)~0x02);
            setDataBuffer(null);
        }
    }

    [Category("Properties")]
    [Description("The device will not be operational on Burn In failure")]
    public bool Halt
    {
        get
        {
            return (((m_frame.send[3] & 0x04) >> 2) != 0x00);
        }
        set
        {
            if (value)
                m_frame.send[3] |= 0x04;
            else
                m_frame.send[3] &= unchecked((byte)~0x04);
            setDataBuffer(null);
        }
    }

    [Category("Properties")]
    [Description("Set the Burn In pattern")]
    public PATTERN Pattern
    {
        get
        {
            // Masks bits 3 and 4 (24 = 0x18); every masked value matches one of the four enum
            // cases.
            switch (((byte)m_frame.send[3] & 24))
            {
                case (int)PATTERN.COUNTINUOUSLY:
                    return PATTERN.COUNTINUOUSLY;
                case (int)PATTERN.SEQUENCE:
                    return PATTERN.SEQUENCE;
                case (int)PATTERN.INVALID_1:
                    return PATTERN.INVALID_1;
                case (int)PATTERN.INVALID_2:
                    return PATTERN.INVALID_2;
            }
            return PATTERN.COUNTINUOUSLY;
        }
        set
        {
            // 0xE7 clears bits 3 and 4 before the pattern bits are ORed in, so the other option
            // bits keep their values.
            m_frame.send[3] = (byte)((m_frame.send[3] & 0xE7) | (byte)value);
            setDataBuffer(null);
        }
    }

    [Category("Properties")]
    [Description("Set the tolerated number of reboot (Value stored on 3 bits)")]
    public int Error
    {
        get
        {
            // The top three bits, 0 to 7.
            return (m_frame.send[3] >> 5);
        }
        set
        {
            if (value < 0)
            {
                value = 0;
            }
            else
            {
                value = ((value <= 7) ? value : 7);
            }
            // Keeps the low five bits; an Error of 5 sets bits 5-7 to 101, that is 0xA0.
            m_frame.send[3] = (byte)((m_frame.send[3] & 0x1F) | (value << 5));
            setDataBuffer(null);
        }
    }

    [Category("Properties")]
    [Description("Duration in Minutes (Value stored on 16 bits)")]
    public int Duration
    {
        get
        {
            byte[] send = m_frame.send;
            return ((send[4] << 8) | send[5]);
        }
        set
        {
            // Clamps to 1..DURATION_MAX and stores the value big-endian; 300 minutes gives send[4]
            // = 0x01, send[5] = 0x2C.
            if (value < 1)
            {
                value = 1;
            }
            else
            {
                value = ((value <= DURATION_MAX) ? value : DURATION_MAX);
            }
            m_frame.send[4] = (byte)(value >> 8);
            m_frame.send[5] = (byte)value;
            setDataBuffer(null);
        }
    }

    protected override int check_answer(byte[] answer)
    {
        return (check_ack(answer));
    }
}

/// <summary> Query Burning status.
/// </summary>
public class CNvramBurnInStatus : CCrcFrame
{
    protected bool m_set = false;
    protected bool m_completed = false;
    protected bool m_failed = false;
    protected int m_reboot = 0;
    protected int m_time = 0;

    public CNvramBurnInStatus()
        : base("Burn In Status", 0xB7, 8)
    {
        Support[(OS)OperatingSystemId.PIC16] = (1 << 4);
        m_flag = 0x10000;
    }

    [Category("Response")]
    public bool Set
    {
        get
        {
            return m_set;
        }
    }

    [Category("Response")]
    public bool Completed
    {
        get
        {
            return m_completed;
        }
    }

    [Category("Response")]
    public bool Failed
    {
        get
        {
            return m_failed;
        }
    }

    [Category("Response")]
    public int Reboot
    {
        get
        {
            return m_reboot;
        }
    }

    [Category("Response")]
    public int Time
    {
        get
        {
            return m_time;
        }
    }

    protected override int check_answer(byte[] answer)
    {
        // Fields are reset before the base check, so a failed reply reports all flags false and
        // zero counts.
        setStatus(0x00);
        m_reboot = 0;
        m_time = 0;
        int ret = base.check_answer(answer);
        if (ret == 0)
        {
            // answer[2] holds the status bits, answer[3..4] the reboot count and answer[5..6] the
            // time, both 16-bit big-endian.
            this.setStatus(answer[2]);
            m_reboot = (answer[3] << 8 | answer[4]);
            m_time = (answer[5] << 8 | answer[6]);
        }
        return ret;
    }

    protected void setStatus(byte status)
    {
        // Bit 0 means Set, bit 1 Completed and bit 2 Failed; the higher bits are ignored.
        m_set = (status & 0x01) != 0;
        m_completed = (status & 0x02) != 0;
        m_failed = (status & 0x04) != 0;
    }
}

/// <summary> Query Long Term Log status.
/// </summary>
public class CNvramLtlStatus : CCrcFrame
{
    /// <summary>
    /// Temperatures are reported in 2-degree steps starting at -54, so raw bytes 0..127 cover
    /// -54..200.
    /// </summary>
    public static int TEMPERATURE_MIN = -54;
    public static int TEMPERATURE_MAX = 200;

    protected int m_reboot = 0;
    protected int m_hours = 0;
    protected int m_Tmin = 0;
    protected int m_Tmax = 0;

    public CNvramLtlStatus()
        : base("Long Term Log Status", 0xB8, 11)
    {
        m_flag |= 0x10000;
    }

    [Category("Response")]
    public int Reboot
    {
        get
        {
            return m_reboot;
        }
    }

    [Category("Response")]
    public int Hours
    {
        get
        {
            return m_hours;
        }
    }

    [Category("Response")]
    public int MinTemperature
    {
        get
        {
            return m_Tmin;
        }
    }

    [Category("Response")]
    public int MaxTemperature
    {
        get
        {
            return m_Tmax;
        }
    }

    protected override int check_answer(byte[] answer)
    {
        m_reboot = 0;
        m_hours = 0;
        // Before parsing, min is set to the highest and max to the lowest value, so a failed reply
        // leaves MinTemperature above MaxTemperature.
        m_Tmin = TEMPERATURE_MAX;
        m_Tmax = TEMPERATURE_MIN;
        int ret = base.check_answer(answer);
        if (ret == 0)
        {
            // Reboots come from answer[2..4] and hours from answer[5..7], each a 24-bit big-endian
            // value.
            m_reboot = (answer[2] << 8 | answer[3]) << 8 | answer[4];
            m_hours = (answer[5] << 8 | answer[6]) << 8 | answer[7];
            // Raw byte * 2 - 54: a raw value of 40 gives 26; values above 127 give more than
            // TEMPERATURE_MAX.
            m_Tmin = answer[8] * 2 + TEMPERATURE_MIN;
            m_Tmax = answer[9] * 2 + TEMPERATURE_MIN;
        }
        return ret;
    }
}

/// <summary> Set GPADC low threshold.
/// </summary>
public class CFrameSetGPADCLow : CCrcFrame
{
    public CFrameSetGPADCLow()
        : base("Set GPADC Low threshold", 0xBB, 1)
    {
        Support[(OS)OperatingSystemId.PIC18] = (1 << 20);
        Support[(OS)OperatingSystemId.Proprietary] = 1;
    }

    protected override int check_answer(byte[] answer)
    {
        // Only an acknowledgement is expected; no threshold value is set on this frame.
        return (check_ack(answer));
    }
}

/// <summary> Set GPADC high threshold.
/// </summary>
public class CFrameSetGPADCHigh : CCrcFrame
{
    public CFrameSetGPADCHigh()
        : base("Set GPADC High threshold", 0xBC, 1)
    {
        Support[(OS)OperatingSystemId.PIC18] = (1 << 20);
        Support[(OS)OperatingSystemId.Proprietary] = 1;
    }

    protected override int check_answer(byte[] answer)
    {
        return (check_ack(answer));
    }
}

/// <summary> Query the friendly name string.
/// </summary>
public class CFrameFriendlyName : CCrcFrame
{
    protected byte[] m_name = null;

    public CFrameFriendlyName()
        : base("Get Friendly Name", 0xBF, 15)
    {
        Support[(OS)OperatingSystemId.PIC16] = 11;
        Support[(OS)OperatingSystemId.PIC18] = (1 << 20);
        Support[(OS)OperatingSystemId.Proprietary] = 1;
        m_flag = 0x10000;
    }

    [DisplayName("Name")]
    [Category("Response")]
    public string Ascii
    {
        get
        {
            // Converts the stored name bytes, which are null after a failed reply.
            return CStringConverter.ToAscii(m_name);
        }
    }

    protected override int check_answer(byte[] answer)
    {
        int ret = base.check_answer(answer);
        byte[] data = null;
        if (ret == 0)
        {
            data = base.getDataBuffer(answer);
        }
        // Replaced on every reply, so a failed query clears the name shown by Ascii.
        m_name = data;
        return ret;
    }
}

public class CFrameLowPower : CCrcFrame
{
    /// <summary>
    /// Builds the whole request by hand: command, length byte, a zero payload byte and a checksum.
    /// </summary>
    public CFrameLowPower()
        : base("Low Power", 0xAC, 1)
    {
        m_flag = 0x10000;
        m_frame.send[0] = 0xAC;
        m_frame.send[1] = (byte)m_frame.send.Length;
        m_frame.send[2] = 0x00;
        // Computed last because it depends on the other bytes in the buffer; any change to
        // send[0..2] needs this recomputed.
        m_frame.send[3] = CCrcFrame.checksum(m_frame.send, m_frame.send.Length);
    }
}

/// <summary> Discover the number of connected devices in Daisy Chain.
/// </summary>
public class CFrameDaisyChainDiscover : CCrcFrame
{
    public byte m_NumOfDevices;

    public CFrameDaisyChainDiscover()
        : base("Daisy Chain Discover", 0xB9, 4)
    {
        // Assigned rather than ORed, the same flag value as the daisy-chain config frame.
        m_flag = 0x0400;
    }

    public static CFrameDaisyChainDiscover fromArray(byte[] data)
    {
        CFrameDaisyChainDiscover dsc = new CFrameDaisyChainDiscover();
        if (dsc.probe(data, dsc.m_frame.send.Length, 1))
        {
            return dsc;
        }
        return null;
    }

    protected override int check_answer(byte[] answer)
    {
        int ret = base.check_answer(answer);
        if (ret == 0)
        {
            // The device count is taken from answer[2]; it is not cleared on a failed reply, so
            // the previous count stays in place.
            m_NumOfDevices = answer[2];
        }

        return ret;
    }

    [Category("Response")]
    public byte NumOfDevices
    {
        get { return m_NumOfDevices; }
    }
}

/// <summary> Config Daisy Chain.
/// </summary>
public class CFrameDaisyChainConfig : CCrcFrame
{
    public CFrameDaisyChainConfig()
        : base("Daisy Chain Config", 0xBA, 2, 0)
    {
        m_flag = 0x0400;
        // Written before DeviceMask is set so that the checksum computed in the setter includes
        // this byte.
        m_frame.send[2] = 0x5a;
        // Setting the mask through the property also writes the initial checksum into send[4].
        DeviceMask = 0x01;
    }

    public static CFrameDaisyChainConfig fromArray(byte[] data)
    {
        CFrameDaisyChainConfig dcc = new CFrameDaisyChainConfig();
        if (dcc.probe(data, dcc.m_frame.send.Length, 1))
        {
            return dcc;
        }
        return null;
    }

    [Category("Properties")]
    [Description("Bitmask of devices")]
    public byte DeviceMask
    {
        get { return m_frame.send[3]; }
        set
        {
            m_frame.send[3] = value;
            // Recomputed on every change to the mask, so send[4] always reflects the current
            // send[3].
            m_frame.send[4] = CCrcFrame.checksum(m_frame.send, m_frame.send.Length);
        }
    }
}
