/*
 * Holds burn-in data read as an 8-byte header plus 2-byte samples. setHeader checks the header,
 * splits it into two status and two command views at fixed offsets, sizes a sample buffer and
 * raises HeaderChanged. add then appends sample bytes and raises SamplesRetrieved after each
 * chunk. Callers reach the parsed parts through the implicit conversions to Command, Status and
 * Samples, which give null until a header has been accepted.
 */
using System.Runtime.CompilerServices;

public class CBurnIn
{
    public delegate void HeaderChangedEventHandler(CBurnIn burnIn);
    public delegate void SamplesRetrievedEventHandler(CBurnIn burnIn);

    public static int HEADER_SIZE;
    public static int SAMPLE_SIZE;

    public event HeaderChangedEventHandler HeaderChanged;
    public event SamplesRetrievedEventHandler SamplesRetrieved;

    protected void raise_HeaderChanged(CBurnIn value0)
    {
        HeaderChangedEventHandler headerChanged = HeaderChanged;
        headerChanged?.Invoke(value0);
    }

    protected void raise_SamplesRetrieved(CBurnIn value0)
    {
        SamplesRetrievedEventHandler samplesRetrieved = SamplesRetrieved;
        samplesRetrieved?.Invoke(value0);
    }

    private Status m_status;

    private Command m_command;

    private Status m_staRed;

    private Command m_cmdRed;

    private Samples m_samples;

    public bool setHeader(byte[] header, int samples)
    {
        bool result = true;
        // The header is rejected unless it is exactly HEADER_SIZE bytes and the top five bits of
        // byte 2 are clear. A rejected header nulls every part, and HeaderChanged still fires.
        if (header.Length != HEADER_SIZE || (header[2] & 0xF8) != 0)
        {
            result = false;
            m_status = null;
        }
        else
        {
            m_status = new Status(0, header);
        }
        // Offsets 0 and 4 hold the status bytes, and offsets 1 to 3 and 5 to 7 hold three command
        // bytes each, so all 8 header bytes are used.
        m_command = !result ? null : new Command(1, header);
        m_staRed = !result ? null : new Status(4, header);
        m_cmdRed = !result ? null : new Command(5, header);
        // samples is the buffer capacity in bytes, not a count of 2-byte samples.
        m_samples = !result ? null : new Samples(samples);

        HeaderChangedEventHandler headerChanged = HeaderChanged;
        headerChanged?.Invoke(this);

        return result;
    }

    public bool add(byte[] samples)
    {
        // Needs a header that was accepted first, since m_samples is null otherwise.
        // SamplesRetrieved fires even when add returns false.
        bool result = m_samples.add(samples);

        SamplesRetrievedEventHandler samplesRetrieved = SamplesRetrieved;
        samplesRetrieved?.Invoke(this);

        return result;
    }

    public static implicit operator Command(CBurnIn burnIn)
    {
        return burnIn.m_command;
    }

    public static implicit operator Status(CBurnIn burnIn)
    {
        return burnIn.m_status;
    }

    public static implicit operator Samples(CBurnIn burnIn)
    {
        return burnIn.m_samples;
    }

    public CBurnIn()
    {
    }

    static CBurnIn()
    {
        SAMPLE_SIZE = 2;
        HEADER_SIZE = 8;
    }

    public class Command : CNvramBurnInRun
    {
        public Command(int offset, byte[] header)
        {
            // Copies three consecutive header bytes into bytes 3 to 5 of the inherited send frame.
            m_frame.send[3] = header[offset];
            m_frame.send[4] = header[offset + 1];
            m_frame.send[5] = header[offset + 2];
        }
    }

    public class Status : CNvramBurnInStatus
    {
        private bool m_started;

        public Status(int offset, byte[] header)
        {
            setStatus(header[offset]);
            // Started is true when bit 7 of the status byte is clear: 0x05 gives true and 0x85
            // gives false.
            bool started = ((~(header[offset] >> 7)) & 0x01) != 0;
            m_started = started;
        }

        public bool Started => m_started;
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
            // The extremes start inverted, so the first sample sets both.
            m_Tmin = 127;
            m_Tmax = -128;
        }

        public int Count => m_size >> 1;

        public bool add(byte[] data)
        {
            // size is the byte total after the copy; CByteArray.Copy is taken to return the number
            // of bytes copied.
            int size = CByteArray.Copy(data, m_data, m_size) + m_size;
            // Scans only the whole samples added since the last call. A word of 0xFFFF stops the
            // scan, cuts m_size back to that sample and returns false, so the bytes after it are
            // dropped.
            for (int sample = m_size >> 1; sample < size >> 1; sample++)
            {
                if (Module1.peek_word(m_data, sample) == 0xFFFF)
                {
                    // BAD sample - end copy here
                    m_size = sample << 1;
                    return false;
                }
                // The temperature is the sample's first byte read as signed: bytes 0x14 and 0xF6
                // give 20 and -10, so Tmin is -10 and Tmax is 20.
                sbyte b = (sbyte)m_data[sample << 1];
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
            return (sbyte)m_data[index << 1];
        }

        [IndexerName("Reboot")]
        public byte this[int index]
        {
            get
            {
                int set = 0;
                // Counts the set bits in the sample's second byte and returns 8 minus that count.
                // For example, 0xFB has seven bits set and gives 1, and 0xFF gives 0.
                for (uint bits = m_data[(index * 2) + 1]; bits != 0u; bits >>= 1)
                {
                    set += (int)(bits & 0x01);
                }

                const int nbOfInverters = 8;

                return (byte)(nbOfInverters - set);
            }
        }
    }
}
