/*
 * Decodes a long-term log made of an 8-byte header and 2-byte samples. setFullDB loads a whole
 * record at once; otherwise setHeader comes first and add appends samples in chunks. Header
 * unpacks the hours and a temperature range from packed bits. Samples keeps the raw bytes, tracks
 * the minimum and maximum temperature, and decodes each sample's temperature, channelizer and
 * reboot fields.
 */
using System;
using System.Runtime.CompilerServices;

public class CLongTermLog
{
    public delegate void LtlChangedEventHandler(CLongTermLog ltl);

    public static int HEADER_SIZE;

    public static int SAMPLE_SIZE;

    public static int DURATION_MAX;

    public static int CHANNEL_MAX;

    private Header m_header;

    private Samples m_samples;

    public int Hours
    {
        get
        {
            // Reports int.MaxValue while no header is set.
            Header header = m_header;
            if (header == null)
            {
                return int.MaxValue;
            }
            return header.Hours;
        }
    }

    public bool setFullDB(byte[] db)
    {
        // 12 bytes is the 8-byte header plus at least two samples. The sample buffer is sized to
        // exactly the remaining bytes, and add's result is not checked, so a 0xFFFF sample still
        // returns true.
        if (db.Length < 12)
        {
            return false;
        }
        int length = db.Length - 8;
        m_header = new Header(db);
        m_samples = new Samples(length);
        byte[] array = new byte[length];
        Array.ConstrainedCopy(db, 8, array, 0, length);
        m_samples.add(array);
        return true;
    }

    public bool setHeader(byte[] header, int samples)
    {
        if (header.Length != 8)
        {
            return false;
        }
        m_header = new Header(header);
        m_samples = new Samples(samples);
        return true;
    }

    public bool add(byte[] samples)
    {
        // Requires setHeader or setFullDB first, since m_samples is null before either.
        return m_samples.add(samples);
    }

    public static implicit operator Header(CLongTermLog ltl)
    {
        return ltl.m_header;
    }

    public static implicit operator Samples(CLongTermLog ltl)
    {
        return ltl.m_samples;
    }

    public CLongTermLog()
    {
    }

    static CLongTermLog()
    {
        CHANNEL_MAX = 32;
        DURATION_MAX = 2044;
        SAMPLE_SIZE = 2;
        HEADER_SIZE = 8;
    }

    public class Header : CNvramLtlStatus
    {
        public Header(byte[] header)
        {
            m_reboot = 0;
            // Hours is an 18-bit value: bytes 0 and 1 shifted left by 2, plus the top two bits of
            // byte 2. Bytes 0x01, 0x02 and 0xC0 give 258*4+3 = 1035.
            m_hours = (((header[0] << 8) | header[1]) << 2) | ((header[2] >> 6) & 0x03);
            // Tmin takes the low six bits of byte 2 and the top bit of byte 3 as a 7-bit value,
            // doubles it and subtracts 54. Byte 2 = 0x20 and byte 3 = 0x80 give 65*2-54 = 76.
            m_Tmin = ((((header[3] >> 7) | (header[2] << 1)) & 0x7f) * 2) - 54;
            // Tmax uses the low seven bits of byte 3: 0x30 gives 48*2-54 = 42.
            m_Tmax = ((header[3] & 0x7f) * 2) - 54;
        }
    }

    public class Samples
    {
        private byte[] m_data;

        private int m_size;

        private sbyte m_Tmin;

        private sbyte m_Tmax;

        public Samples(int count)
        {
            m_data = new byte[count];
            m_size = 0;
            m_Tmin = 127;
            m_Tmax = -128;
        }

        public int Count => m_size >> 1;

        public bool add(byte[] data)
        {
            int size = CByteArray.Copy(data, m_data, m_size) + m_size;
            for (int sample = m_size >> 1; sample < size >> 1; sample++)
            {
                if (Module1.peek_word(m_data, sample) == 0xFFFF)
                {
                    // BAD sample - end copy here
                    m_size = sample << 1;
                    return false;
                }
                // The minimum and maximum track decoded temperatures, not raw bytes.
                sbyte b = Temperature(sample);
                if (b > m_Tmax) m_Tmax = b;
                if (b < m_Tmin) m_Tmin = b;
            }

            m_size = size;
            return true;
        }

        public sbyte MinTemperature => m_Tmin;

        public sbyte MaxTemperature => m_Tmax;

        public sbyte Temperature(int index)
        {
            // Takes the top seven bits of the first byte, doubles them and subtracts 54: 0x40
            // gives 32*2-54 = 10.
            return (sbyte)(((m_data[index << 1] >> 1) * 2) - 54);
        }

        public byte Channelizers(int index)
        {
            // Five bits: the low bit of the first byte sits above the top nibble of the second.
            // Bytes 0x01 and 0x30 give 0x13 = 19.
            return (byte)(((m_data[index * 2 + 1] >> 4) | (m_data[index * 2] << 4)) & 0x1F);
        }

        [IndexerName("Reboot")]
        public byte this[int index]
        {
            get
            {
                int set = 0;
                // Only the low nibble counts, and each set bit is taken off 4. For example, 0x3E
                // has three bits set in its low nibble and gives 1.
                for (uint bits = (uint)(m_data[(index * 2) + 1] & 0x0F); bits != 0u; bits >>= 1)
                {
                    set += (int)(bits & 0x01);
                }

                const int nbOfMonitors = 4;

                return (byte)(nbOfMonitors - set);
            }
        }
    }
}
