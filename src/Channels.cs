/*
 * Defines device subclasses for three chip families. Each constructor sets bandwidth and
 * output-frequency limits, feature flags and attenuation or AGC helpers, then creates 32 channels.
 * The Entropic variant does more: it byte-swaps some config words for certain firmware, restores
 * the DiSEqC and output masks after a database load, and drops the legacy mode while a request is
 * built for old firmware. It also checks new channels for frequency overlap and for too many
 * distinct bandwidths.
 */
using UCIIP;

public class CDevEntropic : CDevice
{
	public CDevEntropic(CDevice.TYPE type, int item, uint fw, uint cfg) : base(OS.ENTROPIC, type, item, fw, cfg) {
		this.m_bwMin = 1; this.m_bwMax = 127;
		this.m_outFreqMin = 950; this.m_outFreqMax = 2150;
		this.SupportChain = true;
		this.SupportWideBand = false;
		this.SupportRemap = true;
		this.SupportDlnb = true;
		// One instance serves as both DAC attenuation and AGC correction, so a change made through
		// one is seen through the other.
		ENTDacAttenuation entDacAttenuation = new ENTDacAttenuation();
		this.DacAttenuation = entDacAttenuation;
		this.m_agcCorrection = entDacAttenuation;
		createChannels(32);
	}
	public override uint RuntimeCfg { get { return base.RuntimeCfg; } set {
		uint swap;
		// Only firmware 11 to 13 is affected. For example, value 0x00000014 on firmware 12 has low
		// byte 20 and top byte 0, so it goes through CSerialize.swap before being stored.
		if(RuntimeFw<= 13 && RuntimeFw >10 && (value&0xff) == 20 && (value & 0xFF000000) != 0x14000000) {
			swap = (uint)CSerialize.swap((int)value);
			base.RuntimeCfg = swap;
		}
		else {
			base.RuntimeCfg = value;
		}
		}
	}

	public override CDevice.IDatabase RuntimeDB {
		set {
			CDevConfig config;
			int diseqc;
			int output;

			// Both masks are captured before the base setter runs so the earlier values can be put
			// back below.
			diseqc = DiseqcMask;
			output = OutputMask;

			base.RuntimeDB = value;
			// Old Firmware did not support the Legacy Mode with a mask of 2 for both Diseqc[0-3] and Outputs[0-3].
			// After we connect to a device, we have to change these settings to the ones supported by the current 
			// firmware.
			if(Item == 5151) {
				config = Config;
				if (config.Mode == CDevChannel.MODE.FIXED 					// Only affects the Static + Legacy for DiSEqC mask 2
					&& !config.Legacy 										// and Outputs mask 2
					&& (DiseqcMask == OutputMask && DiseqcMask == 2)) {
					Config.Legacy = true;
					DiseqcMask = diseqc;
					OutputMask = output;
				}
			}
		}
	}
		
		


	/// <summary>
	/// For item 5151 in fixed mode with legacy on and firmware below 10, it warns and builds the
	/// request with legacy off and both masks at 2. Afterwards the saved values are restored, so
	/// the stored configuration is unchanged.
	/// </summary>
	public override CRequest ToDsq(string friendlyName) {
		bool Legacy = Config.Legacy;
		int Diseqc0123Mask = DiseqcMask;
		int Output0123Mask = OutputMask;

		if(Item == 5151 && Config.Mode == CDevChannel.MODE.FIXED && Config.Legacy) {
			if(this.RuntimeFw < 10) {
				Module1.showError ("The setup option \"Static + Legacy\" is not supported by the current firmware of your device.\n"+
					"Only the Static output will work.\nPlease contact Lornerex support for the latest firmware of your device.");
				Config.Legacy = false;
				DiseqcMask = 2;
				OutputMask = 2;
			}
		}

		CRequest result =  base.ToDsq( friendlyName );
		Config.Legacy = Legacy;
		DiseqcMask = Diseqc0123Mask;
		OutputMask = Output0123Mask;

		return result;
	}
	/// <summary>
	/// Firmware below 20 reads 15, otherwise 31.
	/// </summary>
	public override uint readSize() { return (uint)(this.RuntimeFw<20 ? 15 : 31); }
	public override bool supportLZ() { return this.RuntimeFw<0x01030016 ? false : true; } // 0x01030016 = 1.03.00.22
	/// <summary>
	/// It runs only when the base check set no error. It stops at the first earlier channel that
	/// shares a group bit and lies strictly within 34 MHz; for example, 1210 against 1180 gives a
	/// delta of 30 and a warning. Otherwise it requires the channel's bandwidth to fit among four
	/// distinct values.
	/// </summary>
	protected override void checkConfig(DB_DEV_Config[] cfg, int index) {
		int overlapMin = -34;
		int overlapMax = 34;
		int[] bandwidths = new int[4];
		base.checkConfig(cfg, index);
		if(cfg[index].Errors != null) {
			return;
		}
		int i;
		for(i = 0; i<index; i++) {
			int slot;
			int bandwidth;
			for(slot = 0; slot<bandwidths.Length; slot++) {
				bandwidth = bandwidths[slot];
				// A zero slot counts as free. Once all four slots hold other values, an earlier
				// channel's bandwidth is not recorded.
				if(bandwidth == cfg[i].Bandwidth || bandwidth == 0) {
					bandwidths[slot] = cfg[i].Bandwidth;
					break;
				}
			}
			DB_DEV_Config other = cfg[i];
			if((cfg[index].Group & other.Group) != 0) {
				decimal delta = cfg[index].Frequency - other.Frequency;
				if(delta > (decimal)overlapMin && delta < (decimal)overlapMax) {
					break;
				}
			}
		}
		// i stays below index only when the loop broke on an overlap.
		if(i<index) {
			cfg[index].Warnings = string.Concat("Overlap with Channel ", (i+1).ToString(), " (keep at least 34MHz between 2 User Band Frequencies)");
		} else {
			// It passes if the bandwidth is already listed or a slot is still free. With 10, 20,
			// 30 and 40 taken, a bandwidth of 50 is rejected.
			for(i = 0; i<bandwidths.Length; i++) {
				int bandwidth = bandwidths[i];
				if(bandwidth == cfg[index].Bandwidth || bandwidth == 0) {
					return;
				}
			}
			cfg[index].Errors = "Too many bandwidths in the configuration\n(maximum 4 different bandwidths allowed)";
		}
		
	}
}
public class CDevBroadcom : CDevice
{
	public CDevBroadcom(CDevice.TYPE type, int item, uint fw, uint cfg) : base(OS.BROADCOM, type, item, fw, cfg) {
		this.m_bwMin = 1; this.m_bwMax = 64;
		this.m_outFreqMin = 300; this.m_outFreqMax = 2347;
		this.SupportChain = true;
		this.SupportWideBand = false;
		this.SupportRemap = true;
		this. SupportDlnb = true;
		this.DacAttenuation = new BCMDacAttenuation();
		this.m_agcCorrection = new BCMAgcCorrection();
		this.PowerThreshold = new BCMPowerThreshold();
		createChannels(32);
	}
	public override bool supportLZ() { return this.RuntimeFw < 0x0019fe00 ? false : true; }
	public override uint readSize() { return (uint)(this.RuntimeFw < 0x001a0000 ? 15 : 31); }
}
public class CDevMxlLornerex : CDevice
{
	public CDevMxlLornerex(CDevice.TYPE type, int item, uint fw, uint cfg) : base(OS.MXLLORNEREX, type, item, fw, cfg) {
		this.m_bwMin = 1; this.m_bwMax = 80;
		this.m_outFreqMin = 800; this.m_outFreqMax = 2347;
		// Item 5227 supports only the plain dynamic and fixed modes.
		if(item == 5227) {
			this.SupportModeDyn = true;
			this.SupportModeFix = true;
			this.SupportModeDynInde = false;
			this.SupportModeDynShared = false;
			this.SupportModeFixInde = false;
			this.SupportModeFixShared = false;
		}
		this.SupportChain = true;
		this.SupportWideBand = false;
		this.SupportRemap = true;
		this.SupportDlnb = true;
		this.m_agcCorrection = new MxlAgcCorrection();
		this.DacAttenuation = new MXLDacAttenuation();
		createChannels(32);
	}
	public override bool supportLZ() { return this.RuntimeFw < 0x00000009 ? false : true; }
}
