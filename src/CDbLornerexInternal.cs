/*
 * Keeps a SIZE-byte copy of the device's configuration image and exposes each field through typed
 * accessors that read and write that copy in place. load takes the bytes in. The properties and
 * get_/set_ methods decode or patch single fields through the word, bits and flag helpers.
 * serialize stamps the CRC and hands back a fresh copy. Nothing is cached: every read decodes the
 * bytes again, so a change made through one accessor shows at once in any other that covers the
 * same bits.
 */
using System;

namespace USB
{
	/// <summary>
	/// The device's configuration image (personalisation area), SIZE bytes, words little-endian:
	///   0x000  odu_ver (a.b.c.d, a = hardware)        0x004  odu_name, 12 bytes, zero-padded
	///   0x010  odu_stblo, 0x014 inlo A, 0x018 inlo B: LO words, low band in bits 0-15, high band in 16-31
	///   0x01C  boot flags: bit 0 fixed_css, 1 persistent_css, 2 ignore_494_607, 3 legacy_mode,
	///          4 hsamp_input, 5 hsamp_output, 6 agc_freeze_universal, 7 agc_freeze_css, 8 bs_not_cs,
	///          9 sat_cd, 10 dlnb_db_up_allowed, 11 bypass_out_filter, 12 sat_single_band, 13 allow_satcr,
	///          14 disable_power_savings, 15 lock_db_update, 16 disable_dlnb_cwtone, 17 dlnb_updated_once,
	///          18 dlnb_tlf_hwid; bits 19-20 sat_group, 21-23 dlnb_hwid, 24-31 dlnb_versionid
	///   0x020  odu_ports: input of slot k in bits 4k..4k+3 (15 = unused)
	///   0x024  bits 0-3 diseqc_mask, 4-7 output_mask, 8-12 dac_atten, 13-31 reserved0
	///   0x028  odu_agc (20 bits)   0x02C power_threshold (20 bits)   0x030 reserved1
	///   0x034  css_default, 0x038 css_50494, 0x03C css_50607, 0x040 css_mask: bit i = user band i+1
	///   0x044  AGC valid mask, 0x048 AGC variable mask: bit i = slot i
	///   0x04C  ubx[32]: bits 0-13 (MHz-300)*8, 14-20 bandwidth, 21-24 group
	///   0x0CC  pin[32], 16 bits each (256 = no PIN)
	///   0x10C  align[32]: bits 0-13 (MHz-300)*8, 14-20 bandwidth, 21-31 AGC gain (1024 = 0 dB)
	///   0x18C  freqx[32]: bits 0-16 transponder MHz*8, 17-18 position, 19 horizontal, 20 high band
	///   0x20C  CRC32 of the bytes before it (Module1.crc32)
	/// </summary>
	public class CDbLornerexInternal
	{
		/// <summary>
		/// Length used by load, by the buffer and by serialize; the last four bytes hold the CRC,
		/// so CRC equals SIZE - 4.
		/// </summary>
		public static int SIZE = 0x210;

		/// <summary>
		/// Byte offsets of the words in the layout above; every multi-byte field starts at a
		/// multiple of four.
		/// </summary>
		private const int VER = 0x000, NAME = 0x004, STBLO = 0x010, INLO_A = 0x014, INLO_B = 0x018, BOOT = 0x01C;
		private const int PORTS = 0x020, MASKS = 0x024, AGC = 0x028, POWER = 0x02C, RESERVED1 = 0x030;
		private const int CSS_DEFAULT = 0x034, CSS_50494 = 0x038, CSS_50607 = 0x03C, CSS_MASK = 0x040;
		private const int AGC_VALID = 0x044, AGC_VARIABLE = 0x048, UBX = 0x04C, PIN = 0x0CC, ALIGN = 0x10C, FREQX = 0x18C, CRC = 0x20C;

		/// <summary>
		/// The only state of the class, all zeros until load succeeds; every accessor is a view of
		/// it, so fields that share a word must be set through accessors that mask their own bits.
		/// </summary>
		private byte[] m_image = new byte[SIZE];

		/// <summary>Takes the image as it is; 0, or -1 for null or a short array.</summary>
		public int load(byte[] db)
		{
			// A longer array is accepted and only its first SIZE bytes are kept; the stored CRC is
			// not checked here, and on failure the held image is left as it was.
			if (db == null || db.Length < SIZE)
				return -1;
			Array.Copy(db, m_image, SIZE);
			return 0;
		}

		public byte[] serialize()
		{
			// Stamping the CRC first makes the returned bytes carry a checksum that matches every
			// field set so far; it also writes into m_image itself.
			word(CRC, CRC32);
			// Cloned so changes to the returned array don't reach the held image.
			return (byte[])m_image.Clone();
		}

		public static explicit operator int[](CDbLornerexInternal db)
		{
			// Goes through serialize, so the cast also refreshes the stored CRC.
			return CSerialize.serialize(db.serialize());
		}

		public uint CRC32
		{
			get
			{
				// Only the bytes before offset CRC are checksummed, so the stored checksum never
				// feeds into its own value.
				byte[] data = new byte[CRC];
				Array.Copy(m_image, data, CRC);
				return Module1.crc32(data);
			}
		}

		private uint word(int offset)
		{
			// Little-endian: bytes 78 56 34 12 read as 0x12345678.
			return (uint)(m_image[offset] | m_image[offset + 1] << 8 | m_image[offset + 2] << 16 | m_image[offset + 3] << 24);
		}

		private void word(int offset, uint value)
		{
			m_image[offset] = (byte)value;
			m_image[offset + 1] = (byte)(value >> 8);
			m_image[offset + 2] = (byte)(value >> 16);
			m_image[offset + 3] = (byte)(value >> 24);
		}

		private int bits(int offset, int shift, int width)
		{
			// Shift, then mask to width: a word of 0x00000ABC with shift 4 and width 8 gives 0xAB.
			// Every width used in this class is 20 bits or less.
			return (int)((word(offset) >> shift) & ((1u << width) - 1));
		}

		private void bits(int offset, int shift, int width, int value)
		{
			// Read-modify-write, so only the field's bits change; the value is masked to the
			// width, so 20 written to a 4-bit field stores 4.
			uint mask = ((1u << width) - 1) << shift;
			word(offset, (word(offset) & ~mask) | (((uint)value << shift) & mask));
		}

		private bool flag(int offset, int bit)
		{
			return bits(offset, bit, 1) != 0;
		}

		private void flag(int offset, int bit, bool value)
		{
			bits(offset, bit, 1, value ? 1 : 0);
		}

		private static int eighths(decimal mhz, decimal min, int width)
		{
			// Values are stored in eighths of a MHz above min; Math.Round on decimal rounds halves
			// to even, so 300.0625 MHz gives 0.5 and rounds to 0.
			int v = (int)Math.Round((mhz - min) * 8);
			// Clamped rather than wrapped: with min 300 and width 14, 1210 MHz gives 7280,
			// anything under 300 gives 0, and anything from 2347.875 MHz up gives 16383.
			return Math.Max(0, Math.Min((1 << width) - 1, v));
		}

		public uint odu_ver { get { return word(VER); } set { word(VER, value); } }

		public sbyte[] odu_name
		{
			get
			{
				// Returns a new 12-byte array each time, with the zero padding kept.
				sbyte[] name = new sbyte[12];
				for (int i = 0; i < 12; i++) name[i] = (sbyte)m_image[NAME + i];
				return name;
			}
			set
			{
				// Longer names are cut to 12 bytes and shorter ones are zero-padded, so no
				// characters of a longer previous name remain.
				for (int i = 0; i < 12; i++) m_image[NAME + i] = (byte)(i < value.Length ? value[i] : 0);
			}
		}

		public LO odu_stblo
		{
			get { return new LO_LORNEREX(word(STBLO)); }
			set { word(STBLO, new LO_LORNEREX(value).ToValue()); }
		}

		public LO get_odu_inlo(POSITION position)
		{
			// Any position other than A selects the INLO B word, both here and in the setter.
			return new LO_LORNEREX(word(position == POSITION.A ? INLO_A : INLO_B));
		}

		public void set_odu_inlo(POSITION position, LO lo)
		{
			word(position == POSITION.A ? INLO_A : INLO_B, new LO_LORNEREX(lo).ToValue());
		}

		public bool odu_boot_fixed_css { get { return flag(BOOT, 0); } set { flag(BOOT, 0, value); } }
		public bool odu_boot_persistent_css { get { return flag(BOOT, 1); } set { flag(BOOT, 1, value); } }
		public bool odu_boot_ignore_494_607 { get { return flag(BOOT, 2); } set { flag(BOOT, 2, value); } }
		public bool odu_boot_legacy_mode { get { return flag(BOOT, 3); } set { flag(BOOT, 3, value); } }
		public bool odu_boot_hsamp_input { get { return flag(BOOT, 4); } set { flag(BOOT, 4, value); } }
		public bool odu_boot_hsamp_output { get { return flag(BOOT, 5); } set { flag(BOOT, 5, value); } }
		public bool odu_boot_agc_freeze_universal { get { return flag(BOOT, 6); } set { flag(BOOT, 6, value); } }
		public bool odu_boot_agc_freeze_css { get { return flag(BOOT, 7); } set { flag(BOOT, 7, value); } }
		public bool odu_boot_bs_not_cs { get { return flag(BOOT, 8); } set { flag(BOOT, 8, value); } }
		public bool odu_boot_sat_cd { get { return flag(BOOT, 9); } set { flag(BOOT, 9, value); } }
		public bool dlnb_db_up_allowed { get { return flag(BOOT, 10); } set { flag(BOOT, 10, value); } }
		public bool bypass_out_filter { get { return flag(BOOT, 11); } set { flag(BOOT, 11, value); } }
		public bool odu_boot_sat_single_band { get { return flag(BOOT, 12); } set { flag(BOOT, 12, value); } }
		public bool allow_satcr { get { return flag(BOOT, 13); } set { flag(BOOT, 13, value); } }
		public bool disable_power_savings { get { return flag(BOOT, 14); } set { flag(BOOT, 14, value); } }
		public bool lock_db_update { get { return flag(BOOT, 15); } set { flag(BOOT, 15, value); } }
		public bool disable_dlnb_cwtone { get { return flag(BOOT, 16); } set { flag(BOOT, 16, value); } }
		public bool dlnb_updated_once { get { return flag(BOOT, 17); } set { flag(BOOT, 17, value); } }
		public bool dlnb_tlf_hwid { get { return flag(BOOT, 18); } set { flag(BOOT, 18, value); } }
		/// <summary>
		/// Two bits hold 0 to 3; the setter keeps only the low two bits of the value.
		/// </summary>
		public int odu_boot_sat_group { get { return bits(BOOT, 19, 2); } set { bits(BOOT, 19, 2, value); } }
		public int dlnb_hwid { get { return bits(BOOT, 21, 3); } set { bits(BOOT, 21, 3, value); } }
		public int dlnb_versionid { get { return bits(BOOT, 24, 8); } set { bits(BOOT, 24, 8, value); } }

		/// <summary>A copy: changing it changes nothing until it is set back.</summary>
		public int[] odu_ports
		{
			get
			{
				int[] ports = new int[8];
				// Four bits per output slot: a ports word of 0xFFFFFF10 reads as slots 0 and 1 fed
				// by inputs 0 and 1 and the other six at 15.
				for (int k = 0; k < 8; k++) ports[k] = bits(PORTS, 4 * k, 4);
				return ports;
			}
			set
			{
				// Only the first eight entries are stored; slots missing from a shorter array are
				// set to 15.
				for (int k = 0; k < 8; k++) bits(PORTS, 4 * k, 4, k < value.Length ? value[k] : 15);
			}
		}

		public int odu_boot_diseqc_mask { get { return bits(MASKS, 0, 4); } set { bits(MASKS, 0, 4, value); } }
		public int odu_boot_output_mask { get { return bits(MASKS, 4, 4); } set { bits(MASKS, 4, 4, value); } }
		public int odu_boot_dac_atten { get { return bits(MASKS, 8, 5); } set { bits(MASKS, 8, 5, value); } }
		public int reserved0 { get { return bits(MASKS, 13, 19); } set { bits(MASKS, 13, 19, value); } }
		public int odu_agc { get { return bits(AGC, 0, 20); } set { bits(AGC, 0, 20, value); } }
		public int power_threshold { get { return bits(POWER, 0, 20); } set { bits(POWER, 0, 20, value); } }
		public int reserved1 { get { return (int)word(RESERVED1); } set { word(RESERVED1, (uint)value); } }

		/// <summary>
		/// Whole-word views of the same masks that the per-index accessors below edit one bit at a
		/// time.
		/// </summary>
		public int odu_css_default { get { return (int)word(CSS_DEFAULT); } set { word(CSS_DEFAULT, (uint)value); } }
		public int odu_css_50494 { get { return (int)word(CSS_50494); } set { word(CSS_50494, (uint)value); } }
		public int odu_css_50607 { get { return (int)word(CSS_50607); } set { word(CSS_50607, (uint)value); } }
		public int odu_css_mask { get { return (int)word(CSS_MASK); } set { word(CSS_MASK, (uint)value); } }

		/// <summary>
		/// Bit i stands for user band i + 1, so i runs from 0 to 31.
		/// </summary>
		public bool get_odu_css_default(int i) { return flag(CSS_DEFAULT, i); }
		public void set_odu_css_default(int i, bool value) { flag(CSS_DEFAULT, i, value); }
		public bool get_odu_css_50494(int i) { return flag(CSS_50494, i); }
		public void set_odu_css_50494(int i, bool value) { flag(CSS_50494, i, value); }
		public bool get_odu_css_50607(int i) { return flag(CSS_50607, i); }
		public void set_odu_css_50607(int i, bool value) { flag(CSS_50607, i, value); }

		public bool get_odu_align_agc_valid(int i) { return flag(AGC_VALID, i); }
		public void set_odu_align_agc_valid(int i, bool value) { flag(AGC_VALID, i, value); }
		public bool get_odu_align_agc_variable(int i) { return flag(AGC_VARIABLE, i); }
		public void set_odu_align_agc_variable(int i, bool value) { flag(AGC_VARIABLE, i, value); }

		/// <summary>
		/// Slot i, 0 to 31, sits at UBX + 4i, so slot 31 ends just before the PIN table.
		/// </summary>
		public uint get_odu_ubx(int i) { return word(UBX + 4 * i); }
		public void set_odu_ubx(int i, uint value) { word(UBX + 4 * i, value); }
		/// <summary>
		/// Undoes the (MHz - 300) * 8 packing: a field of 7280 reads as 1210 MHz.
		/// </summary>
		public decimal get_odu_ubx_freq(int i) { return bits(UBX + 4 * i, 0, 14) / 8m + 300; }
		public void set_odu_ubx_freq(int i, decimal mhz) { bits(UBX + 4 * i, 0, 14, eighths(mhz, 300, 14)); }
		public int get_odu_ubx_bandwidth(int i) { return bits(UBX + 4 * i, 14, 7); }
		public void set_odu_ubx_bandwidth(int i, int mhz) { bits(UBX + 4 * i, 14, 7, mhz); }
		public int get_odu_ubx_group(int i) { return bits(UBX + 4 * i, 21, 4); }
		public void set_odu_ubx_group(int i, int group) { bits(UBX + 4 * i, 21, 4, group); }
		/// <summary>
		/// PINs are 16-bit little-endian pairs rather than words; the setter keeps the low 16 bits
		/// of pin.
		/// </summary>
		public int get_odu_ubx_pin(int i) { return m_image[PIN + 2 * i] | m_image[PIN + 2 * i + 1] << 8; }
		public void set_odu_ubx_pin(int i, int pin) { m_image[PIN + 2 * i] = (byte)pin; m_image[PIN + 2 * i + 1] = (byte)(pin >> 8); }

		/// <summary>Setting a slot also drops its AGC valid and variable bits.</summary>
		public uint get_odu_align(int i) { return word(ALIGN + 4 * i); }
		public void set_odu_align(int i, uint value)
		{
			// The per-field align setters below leave the two flags alone; only this whole-word
			// setter resets them.
			word(ALIGN + 4 * i, value);
			set_odu_align_agc_valid(i, false);
			set_odu_align_agc_variable(i, false);
		}
		public decimal get_odu_align_freq(int i) { return bits(ALIGN + 4 * i, 0, 14) / 8m + 300; }
		public void set_odu_align_freq(int i, decimal mhz) { bits(ALIGN + 4 * i, 0, 14, eighths(mhz, 300, 14)); }
		public int get_odu_align_bandwidth(int i) { return bits(ALIGN + 4 * i, 14, 7); }
		public void set_odu_align_bandwidth(int i, int mhz) { bits(ALIGN + 4 * i, 14, 7, mhz); }
		public int get_odu_align_agc_gain(int i) { return bits(ALIGN + 4 * i, 21, 11); }
		/// <summary>
		/// The gain fills bits 21-31 and is clamped to 0-2047, so a gain out of range stops at the
		/// limit and can't spill into other bits.
		/// </summary>
		public void set_odu_align_agc_gain(int i, int gain) { bits(ALIGN + 4 * i, 21, 11, Math.Max(0, Math.Min(2047, gain))); }

		/// <summary>Stores a user band's AGC boost (raw, 512 a step) as a gain around 1024, and marks it valid.</summary>
		public void set_odu_align_agc_value(int i, int rawAGC)
		{
			// Integer division truncates toward zero: raw 1536 gives 3 and a gain of 1027, raw
			// -700 gives -1 and 1023, and raw 300 gives 0, the neutral 1024.
			set_odu_align_agc_gain(i, rawAGC / 512 + 1024);
			set_odu_align_agc_valid(i, true);
		}

		public uint get_odu_freqx(int i) { return word(FREQX + 4 * i); }
		public void set_odu_freqx(int i, uint value) { word(FREQX + 4 * i, value); }
		public void set_odu_freqx(int i, POSITION position, POLARIZATION polarization, BAND band, decimal transponder)
		{
			// The slot word is rebuilt whole, so earlier contents are replaced; 11700 MHz gives
			// 93600 in bits 0-16, and the position value is divided by four, so a value of 8 is
			// stored as 2.
			uint value = (uint)eighths(transponder, 0, 17)
				| (uint)((int)position >> 2) << 17
				| (polarization == POLARIZATION.HORIZONTAL ? 1u : 0u) << 19
				| (band == BAND.HIGH ? 1u : 0u) << 20;
			word(FREQX + 4 * i, value);
		}
		/// <summary>
		/// Multiplies back by four; any low position bits that the setter shifted out come back as
		/// zero.
		/// </summary>
		public POSITION get_odu_freqx_pos(int i) { return (POSITION)(bits(FREQX + 4 * i, 17, 2) << 2); }
		/// <summary>
		/// A clear bit 19 reads as vertical.
		/// </summary>
		public POLARIZATION get_odu_freqx_polarity(int i) { return flag(FREQX + 4 * i, 19) ? POLARIZATION.HORIZONTAL : POLARIZATION.VERTICAL; }

		/// <summary>Transponder of slot i in MHz.</summary>
		public decimal this[int i] { get { return bits(FREQX + 4 * i, 0, 17) / 8m; } }
	}
}
