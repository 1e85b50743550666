/*
 * Builds the spectrum-acquisition command, sub-command 7 in a 7-byte frame. Byte 2 packs position,
 * polarization, band, wideband and run passes; bytes 3 to 5 hold 12-bit start and stop
 * frequencies; byte 6 holds the sample count. The Start and Stop setters keep Start at or below
 * Stop, and Samples and RunPasses both recompute the frame's sleep value.
 */
using System.ComponentModel;

using UCIIP.Devices;

namespace UCIIP.Filters.V2.Spectrum.CSpectrumAcquisitionRun
{
	public class CSpectrumAcquisitionRun : CNvramFilter
	{
		public static int FREQ_MIN = 0;
		public static int FREQ_MAX = 0xFFF;
		public static int SAMPLES_MIN = 16;
		public static int SAMPLES_MAX = 4096;

		public CSpectrumAcquisitionRun()
			: base("Spectrum Acquisition Run", 0x7F, 7, 7, 1)
		{
			// Turns toggle back on after CNvramFilter cleared it; sleep is replaced as soon as
			// Samples is set below.
			this.m_frame.toggle = true;
			this.m_frame.sleep = 1;

			this.Samples = 1200;
			this.Start = 950;
			this.Stop = 2150;
		}

		protected override int check_answer(byte[] answer)
		{
			int ret = base.check_answer(answer);

			// An answer starting with 0xAE, after an otherwise good check, clears the timeout.
			if (ret == 0)
				if (answer[0] == 0xAE)
					this.m_frame.timeout = 0;

			return ret;
		}
		[Category("Properties")]
		public POSITION Position
		{
			get
			{
				switch (this.m_frame.send[2] & 0x0C)
				{
					case 0x00: return POSITION.A;
					case 0x04: return POSITION.B;
					case 0x08: return POSITION.C;
					case 0x0C: return POSITION.D;
				}

				return POSITION.A;
			}

			set
			{
				// Clears bits 2-3 and ORs in the raw enum value, which must match the bit patterns
				// the getter reads.
				this.m_frame.send[2] = (byte)((this.m_frame.send[2] & 0xF3) | (byte)value);
			}
		}

		[Category("Properties")]
		public POLARIZATION Polarization
		{
			get
			{
				POLARIZATION pol = (POLARIZATION)(byte)(this.m_frame.send[2] & 0x02);

				return pol;
			}

			set
			{
				this.m_frame.send[2] = (byte)((this.m_frame.send[2] & ~0x02) | (byte)value);
			}
		}

		[Category("Properties")]
		public bool Wideband
		{
			get
			{
				bool wide = (((this.m_frame.send[2] & 0x40) >> 6) != 0);

				return wide;
			}

			set
			{
				if (value)
					this.m_frame.send[2] |= (byte)0x40;
				else
					this.m_frame.send[2] &= (byte)0xBF;
			}
		}

		[Category("Properties")]
		public BAND Band
		{
			get
			{
				BAND band = (BAND)(byte)(this.m_frame.send[2] & 0x01);

				return band;
			}

			set
			{
				this.m_frame.send[2] = (byte)((this.m_frame.send[2] & ~0x01) | (byte)value);
			}
		}

		[DisplayName("Start Frequency")]
		[Category("Properties")]
		public int Start
		{
			get
			{
				byte[] d = this.m_frame.send;
				// Start keeps its high 8 bits in byte 3 and its low 4 bits in the top of byte 4;
				// for example 950 = 0x3B6 gives 0x3B and 6.
				int ret = (d[4] & 0xFF) >> 4 | d[3] << 4;

				return ret;
			}

			set
			{
				if (value < FREQ_MIN)
					value = FREQ_MIN;
				else
					if (value > FREQ_MAX)
					value = FREQ_MAX;

				this.m_frame.send[3] = (byte)(value >> 4);
				this.m_frame.send[4] = (byte)((this.m_frame.send[4] & 0x0F) ^ (value << 4));

				if (value > this.Stop)
					this.Stop = value;
			}
		}

		[DisplayName("End Frequency")]
		[Category("Properties")]
		public int Stop
		{
			get
			{
				byte[] d = this.m_frame.send;
				// Stop's high 4 bits are the low nibble of byte 4 and byte 5 holds the rest; 2150
				// = 0x866 gives 8 and 0x66.
				int ret = (d[4] & 0x0F) << 8 | d[5];

				return ret;
			}

			set
			{
				if (value < FREQ_MIN)
					value = FREQ_MIN;
				else
					if (value > FREQ_MAX)
					value = FREQ_MAX;

				this.m_frame.send[4] = (byte)((this.m_frame.send[4] & 0xF0) | ((value >> 8) & 0x0F));
				this.m_frame.send[5] = (byte)(value);

				if (value < this.Start)
					this.Start = value;
			}
		}

		[Category("Properties")]
		[Description("Value from 16 to 4096 (with a 16 step)")]
		public int Samples
		{
			get
			{
				// Stored as samples/16 - 1, so 1200 gives 74 and 4096 gives 255; values that are
				// not a multiple of 16 round down.
				int ret = (this.m_frame.send[6] + 1) << 4;

				return ret;
			}

			set
			{
				if (value < SAMPLES_MIN)
					value = SAMPLES_MIN;
				else
					if (value > SAMPLES_MAX)
					value = SAMPLES_MAX;

				this.m_frame.send[6] = (byte)((value >> 4) - 1);
				// Reassigning RunPasses reruns its setter so sleep follows the new sample count.
				this.RunPasses = this.RunPasses;
			}
		}

		[DisplayName("Run Passes")]
		[Category("Properties")]
		public uint RunPasses
		{
			get
			{
				uint ret = (((uint)(this.m_frame.send[2] & 0x38)) >> 3);

				return ret;
			}

			set
			{
				if (value > 5)
					value = 5;

				this.m_frame.send[2] &= (byte)0xC7;
				this.m_frame.send[2] |= (byte)((value << 3) & 0x38);

				uint samples = (uint)this.Samples;
				uint count = (value == 0) ? 1U : value;

				// Sleep is samples times max(passes, 1) times 3 / 4096, plus 1. For example, 1200
				// samples with 0 passes gives 1, and 4096 samples with 5 passes gives 16.
				this.m_frame.sleep = (samples * count * 3) / (1 << 12) + 1;
			}
		}
	}
}
