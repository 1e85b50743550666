namespace Utils
{
	/// <summary>
	/// Frames of the user-band test.
	/// </summary>
	public static class CShell
	{
		/// <summary>
		/// Frame for user band c: a channel change to its transponder through lo, or with lo null
		/// the power-off frame, in c's standard. A PIN of 0..255 (256 is none) gives the PIN form.
		/// </summary>
		public static CFilter userBandFrame(DB_UB_Config c, LO lo)
		{
			bool pin = c.pin >= 0 && c.pin <= 255;
			if (c.standard == STANDARD.EN50494)
			{
				if (lo == null)
					return pin ? new CFramePowerOffIPin(c.ub, c.pin) : new CFramePowerOffI(c.ub);
				CFrameChannelChangeI change = pin ? new CFrameChannelChangeIPin(c.ub, c.pin) : new CFrameChannelChangeI(c.ub);
				change.Lo = lo;
				change.Position = c.position;
				change.Polarization = c.polarization;
				change.Frequency = (int)c.frequency;
				change.Transponder = (int)c.transponder;
				return change;
			}
			if (lo == null)
				return pin ? new CFramePowerOffIIPin(c.ub, c.pin) : new CFramePowerOffII(c.ub);
			CFrameChannelChangeII changeII = pin ? new CFrameChannelChangeIIPin(c.ub, c.pin) : new CFrameChannelChangeII(c.ub);
			changeII.Lo = lo;
			changeII.Position = c.position;
			changeII.Polarization = c.polarization;
			changeII.Transponder = (int)c.transponder;
			return changeII;
		}
	}
}
