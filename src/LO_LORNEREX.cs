	/// <summary>
	/// Converts an LO to and from one uint that holds BAND.LOW in the low 16 bits and BAND.HIGH in
	/// the high 16 bits; for example, low 5 and high 3 give 196613.
	/// </summary>
	public class LO_LORNEREX : LO
	{
		public LO_LORNEREX(LO lo) : base(lo[BAND.LOW], lo[BAND.HIGH])
		{
		}

		public LO_LORNEREX(uint value)
            : base((int)(value & 65535u), (int)(value >> 16))
		{
		}

		public uint ToValue()
		{
			uint highFreq = (uint)(base[BAND.HIGH] & 65535);
			return (uint)(base[BAND.LOW] & 65535) | (highFreq << 16);
		}
	}
