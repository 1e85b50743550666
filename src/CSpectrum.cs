/*
 * Collects one spectrum capture. The capture settings fix the expected sample count and timeout
 * and seed a Samples buffer in which each byte is one sample value. add appends a chunk and
 * addDiff adds a chunk byte-wise onto the stored data; both raise SamplesRetrieved and return the
 * number of bytes held. ClipboardData renders the settings and each sample against a frequency
 * interpolated between start and stop. clear empties the buffer and resets the read-again flag.
 */
using System.Runtime.CompilerServices;

public class CSpectrum
{
    public delegate void SamplesRetrievedEventHandler(CSpectrum spectrum);

    public event SamplesRetrievedEventHandler SamplesRetrieved;

    protected void raise_SamplesRetrieved(CSpectrum value0)
    {
        SamplesRetrievedEventHandler samplesRetrieved = SamplesRetrieved;
        samplesRetrieved?.Invoke(value0);
    }

    private Samples m_samples;

    private int m_size;

    private int m_timeout;

    private bool m_readAgain;

    public CSpectrum()
    {
        m_readAgain = false;
        // Running the setter here means m_samples is set from construction on.
        Capture = new CSpectrumAcquisitionRun();
    }

    public CSpectrumAcquisitionRun Capture
    {
        set
        {
            // Assigning a capture discards any collected samples. Size becomes the expected sample
            // count, and the capture's Sleep becomes the timeout.
            m_samples = new Samples(value);
            m_size = value.Samples;
            m_timeout = (int)value.Sleep;
        }
    }

    public int Size => m_size;

    public string ClipboardData
    {
        get
        {
            Samples samples = m_samples;
            if (samples == null)
            {
                return "No samples available\n";
            }

            var result = "Spectrum Capture (Raw Data):\n"
			 + $"Position\t{samples.Position}\n"
			 + $"Polarization\t{m_samples.Polarization}\n"
			 + $"Wideband\t{m_samples.Wideband}\n" + $"Band\t{m_samples.Band}\n"
			 + $"Start\t{m_samples.Start}\n" + $"Stop\t{m_samples.Stop}\n"
			 + $"Count\t{m_samples.Count}\n";

			var size = m_size;
            result = result + $"Size\t {size}\n" + "\n";

			for (var i = 0; i < m_samples.Count; i++)
			{
				size = m_size;		// actual number of samples
				// Steps linearly over Size-1 intervals, multiplying before dividing. For example,
				// Start 950, Stop 2150, Size 5 and i = 2 give 950 + 1200*2/4 = 1550.
				var frequency = m_samples.Start + (m_samples.Stop - m_samples.Start) * i / (size - 1);
				result = result + $"{frequency}\t{m_samples.RawData(i)}\n";
			}
			return result;
		}
    }

	public int add(byte[] samples)
    {
        // Count after the call reports bytes held, one per sample.
        m_samples.add(samples);

        SamplesRetrievedEventHandler samplesRetrieved = SamplesRetrieved;
        samplesRetrieved?.Invoke(this);

        return m_samples.Count;
    }

    public int addDiff(byte[] samples)
    {
        // SamplesRetrieved fires even when diff rejects the chunk.
        m_samples.diff(samples);

        SamplesRetrievedEventHandler samplesRetrieved = SamplesRetrieved;
        samplesRetrieved?.Invoke(this);

        return m_samples.Count;
    }

    public void clear(OS os)
    {
        m_samples.clear(os);
        m_readAgain = false;
    }

    public static implicit operator Samples(CSpectrum spectrum)
    {
        return spectrum.m_samples;
    }

    public void readAgain()
    {
        m_readAgain = true;
    }

    public bool isReadAgain()
    {
        return m_readAgain;
    }

    public int getTimeout()
    {
        return m_timeout;
    }

    public class Samples
    {
        private byte[] m_data;

        private int m_size;

        private int m_min;

        private int m_max;

        private POSITION m_position;

        private POLARIZATION m_polarization;

        private bool m_wideband;

        private BAND m_band;

        private int m_freq_start;

        private int m_freq_stop;

        private int m_samples;

        private OS m_os;

        public Samples(CSpectrumAcquisitionRun capture)
        {
            // Fixed room for 4096 bytes, one sample per byte, whatever the capture's sample count.
            m_data = new byte[2048 * 2];
            m_size = 0;
            // The extremes start inverted so the first byte sets both. clear does not reset them.
            m_min = 255;
            m_max = 0 - 255;
            m_position = capture.Position;
            m_polarization = capture.Polarization;
            m_wideband = capture.Wideband;
            m_band = capture.Band;
            m_freq_start = capture.Start;
            m_freq_stop = capture.Stop;
            m_samples = capture.Samples;
            m_os = OS.UNKNOWN;
        }

        public int Count => m_size;

        public bool add(byte[] data)
        {
            int size = CByteArray.Copy(data, m_data, m_size) + m_size;
            for (int i = m_size; i < size; i++)
            {
                if (m_data[i] > m_max) m_max = m_data[i];
                if (m_data[i] < m_min) m_min = m_data[i];
            }

            m_size = size;
            return true;
        }

        public bool diff(byte[] data)
        {
            // Only a chunk of exactly the stored length is accepted; otherwise nothing changes and
            // false is returned.
            if (data.Length == m_size)
            {
                for (int i = 0; i < m_size; i++)
                {
                    // The sum wraps at 256: 200 + 100 stores 44.
                    m_data[i] = (byte)(m_data[i] + data[i]);
                    if (m_data[i] > m_max) m_max = m_data[i];
                    if (m_data[i] < m_min) m_min = m_data[i];
                }
                return true;
            }
            return false;
        }

        public void clear(OS os)
        {
            m_size = 0;
            // Keeps the data bytes and drops only the fill count to zero, so later adds overwrite
            // from the start.
            m_os = os;
        }

        public int Min => m_min;

        public int Max => m_max;

        public int Start => m_freq_start;

        public int Stop => m_freq_stop;

        public int RawData(int index)
        {
            return m_data[index];
        }

        [IndexerName("Value")]
        public int this[int index] => m_data[index];

		public string Position => $"SAT {m_position}";

		public string Polarization => m_polarization.ToString();

		public string Wideband => m_wideband.ToString();

		public string Band => m_band.ToString();
	}
}
