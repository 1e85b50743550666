/*
 * Holds the state of one LNB or switch device and keeps its input map, output groups, channel
 * tables and LOF values consistent as they are edited. The constructor sets capability flags by
 * device type and creates empty channel and config holders. A database assigned through RuntimeDB
 * then fills the device and leaves a first snapshot for later comparison. Edits go through
 * setInput, setOutput and the input and LOF accessors, and setOutput and checkConfig then
 * recompute the legacy flags. Config.Mode selects the current channel table, which the error,
 * warning, count and save paths all read.
 */
using System;

public class CDevice
{
	/// <summary>
	/// Persistence back end for a device: configure is called each time a database is assigned,
	/// ToArray supplies the reference snapshot, and compare checks the device against that
	/// snapshot.
	/// </summary>
	public interface IDatabase
	{
		void configure(CDevice device);

		void ToTxtFile(CDevice device, string filename);

		void ToBinFile(CDevice device, string filename);

		void ToDsqFile(CDevice device, string filename);

		void ToLnbFile(CDevice device, string filename);

		bool compare(CDevice device, int[] refDB);

		CRequest ToDsq(CDevice device, string name);

		int[] ToArray();
	};

	
	public enum TYPE
	{
		LNB,
		SWITCH
	}

	
	public OS Os;

	
	public CDevice.TYPE Type;

	
	public int Item;

	
	public bool Connected;

	public System.Drawing.Image Preview;

	public System.Drawing.Image Image;

	/// <summary>
	/// LNB devices get the plain dynamic and fixed modes, while switches get the independent and
	/// shared variants of both; legacy modes start off for either type. RuntimeCfg starts equal to
	/// the production cfg and RuntimeFw at zero. Assigning LOFConfiguration here changes nothing,
	/// because its setter needs m_delta and m_delta is still null.
	/// </summary>
	public CDevice(OS os, CDevice.TYPE type, int item, uint fw, uint cfg)
	{
		this.m_range = null;
		this.m_fw = fw;
		this.m_cfg = cfg;
		this.Os = os;
		this.Type = type;
		this.Item = item;
		this.Connected = false;
		this.SupportModeDynLegacy = false;
		this.SupportModeFixLegacy = false;
		if (type == CDevice.TYPE.LNB)
		{
			this.SupportModeDyn = true;
			this.SupportModeFix = true;
		}
		else
		{
			this.SupportModeDynInde = true;
			this.SupportModeDynShared = true;
			this.SupportModeFixInde = true;
			this.SupportModeFixShared = true;
		}
		this.RuntimeFw = 0U;
		this.RuntimeCfg = cfg;
		this.Channel = new CDevChannel();
		this.Config = new CDevConfig(null);
		this.LOFConfiguration = new LOFConfig();
	}

	public DevInput LOFs
	{
		get
		{
			return m_delta;
		}
		set
		{
			m_delta = value;
		}
	}

	/// <summary>
	/// The getter builds a new LOFConfig on every call, so editing the returned object has no
	/// effect until it is assigned back.
	/// </summary>
	public LOFConfig LOFConfiguration
	{
		get
		{
			LOFConfig lofConfig = new LOFConfig();
			DevInput delta = this.m_delta;
			if (this.Config.isWideBand())
			{
				// widebandMode is set only here; in the quattro branch it keeps the default of a
				// new LOFConfig.
				lofConfig.widebandMode = true;
				CDevConfig.INPUT input = this.Config.Input;
				lofConfig.satCD = input == CDevConfig.INPUT.WIDEBAND_CD || input == CDevConfig.INPUT.WIDEBAND_C || input == CDevConfig.INPUT.WIDEBAND_D;
			}
			else
			{
				CDevConfig.INPUT input = this.Config.Input;
				lofConfig.satCD = input == CDevConfig.INPUT.QUATTRO_C || input == CDevConfig.INPUT.QUATTRO_D;
			}
			// LOF values are copied only when both the input LOFs and the range exist; otherwise
			// the LOF fields keep the defaults of a new LOFConfig.
			if (delta != null && this.m_range != null)
			{
				lofConfig.inputALOFLo = delta.LoA.getLow();
				lofConfig.inputALOFHi = delta.LoA.getHigh();
				lofConfig.inputBLOFLo = delta.LoB.getLow();
				lofConfig.inputBLOFHi = delta.LoB.getHigh();
				// This comparison relies on enum order: only inputs declared up to QUATTRO_ABCD
				// can be flagged advanced, and only when the A and B LOF pairs differ.
				if (this.Config.Input <= CDevConfig.INPUT.QUATTRO_ABCD)
				{
					if (lofConfig.inputALOFLo != lofConfig.inputBLOFLo || lofConfig.inputALOFHi != lofConfig.inputBLOFHi)
					{
						lofConfig.advanced = true;
					}
				}
				// Both receiver LOF pairs are read from the same m_range.Lo.
				lofConfig.stbALOFLo = this.m_range.Lo.getLow();
				lofConfig.stbALOFHi = this.m_range.Lo.getHigh();
				lofConfig.stbBLOFLo = this.m_range.Lo.getLow();
				lofConfig.stbBLOFHi = this.m_range.Lo.getHigh();
			}
			return lofConfig;
		}
		set
		{
			DevInput delta = this.m_delta;
			if (value != null && delta != null)
			{
				if (value.widebandMode)
				{
					delta.LoA.@set(value.inputALOFLo, value.inputALOFHi);
					delta.LoB.@set(value.inputBLOFLo, value.inputBLOFHi);
				}
				else
				{
					// In quattro mode without advanced, input B is forced to the same LOF pair as
					// input A, so the two stay equal.
					delta.LoA.@set(value.inputALOFLo, value.inputALOFHi);
					if (value.advanced)
					{
						delta.LoB.@set(value.inputBLOFLo, value.inputBLOFHi);
					}
					else
					{
						delta.LoB.@set(value.inputALOFLo, value.inputALOFHi);
					}
				}
				// Only the receiver A pair is written back to the range; the B pair in the value
				// is not read.
				this.m_range.Lo.@set(value.stbALOFLo, value.stbALOFHi);
			}
		}
	}

	/// <summary>
	/// Reads the four input assignments back out of InputMap. Wideband maps store each input twice,
	/// so only even slots are read. Quattro maps use the first half, or the second half for inputs
	/// B and D. With fewer than 8 entries, or in neither mode, inputs A to D keep their defaults.
	/// cfgVersion always carries the production cfg.
	/// </summary>
	public InputConfig getInputConfig()
	{
		InputConfig inputConfig = new InputConfig();
		if (this.Config.isWideBand() && this.Config.InputMap.Length >= 8)
		{
			int[] inputMap = this.Config.InputMap;
			inputConfig.inputA = inputMap[0];
			inputConfig.inputB = inputMap[2];
			inputConfig.inputC = inputMap[4];
			inputConfig.inputD = inputMap[6];
		}
		else if (this.Config.isQuattro() && this.Config.InputMap.Length >= 8)
		{
			int[] inputMap = this.Config.InputMap;
			CDevConfig.INPUT input = this.Config.Input;
			if (input != CDevConfig.INPUT.QUATTRO_B && input != CDevConfig.INPUT.QUATTRO_D)
			{
				inputConfig.inputA = inputMap[0];
				inputConfig.inputB = inputMap[1];
				inputConfig.inputC = inputMap[2];
				inputConfig.inputD = inputMap[3];
			}
			else
			{
				inputConfig.inputA = inputMap[4];
				inputConfig.inputB = inputMap[5];
				inputConfig.inputC = inputMap[6];
				inputConfig.inputD = inputMap[7];
			}
		}
		inputConfig.cfgVersion = this.m_cfg;
		return inputConfig;
	}

	/// <summary>
	/// Mirror of getInputConfig. In wideband each value fills a pair of slots, so input A goes to
	/// slots 0 and 1. In quattro, inputs A and C write slots 0 to 3, B and D write slots 4 to 7,
	/// and QUATTRO_ABCD matches both tests, so it writes both halves.
	/// </summary>
	public void setInputConfig(InputConfig ic)
	{
		if (this.Config.isWideBand() && this.Config.InputMap.Length >= 8)
		{
			int[] inputMap = this.Config.InputMap;
			inputMap[0] = inputMap[1] = ic.inputA;
			inputMap[2] = inputMap[3] = ic.inputB;
			inputMap[4] = inputMap[5] = ic.inputC;
			inputMap[6] = inputMap[7] = ic.inputD;
		}
		else if (this.Config.isQuattro() && this.Config.InputMap.Length >= 8)
		{
			int[] inputMap = this.Config.InputMap;
			CDevConfig.INPUT input = this.Config.Input;
			if (input == CDevConfig.INPUT.QUATTRO_A || input == CDevConfig.INPUT.QUATTRO_C || input == CDevConfig.INPUT.QUATTRO_ABCD)
			{
				inputMap[0] = ic.inputA;
				inputMap[1] = ic.inputB;
				inputMap[2] = ic.inputC;
				inputMap[3] = ic.inputD;
			}
			input = this.Config.Input;
			if (input == CDevConfig.INPUT.QUATTRO_B || input == CDevConfig.INPUT.QUATTRO_D || input == CDevConfig.INPUT.QUATTRO_ABCD)
			{
				inputMap[4] = ic.inputA;
				inputMap[5] = ic.inputB;
				inputMap[6] = ic.inputC;
				inputMap[7] = ic.inputD;
			}
		}
	}

	/// <summary>
	/// Output connectors of the current chip on the picture of a multi-chip item: chips 0 and 2
	/// on the right, 1 and 3 on the left, one row of two ports per chip pair (5620: one port per
	/// chip, each on its own row).
	/// </summary>
	public void updateOutputOffset(System.Drawing.Point[] pos)
	{
		// For example, chip 3 on an item other than 5620 gives left true and row 1. The two points
		// move to X+40, then Y+146+96 for the first port and Y+146+96+48 for the second. pos is
		// changed in place and needs at least two entries.
		int chip = (int)this.getOutputChipNumber();
		bool left = (chip & 1) != 0;
		int row = this.Item == 5620 ? chip : chip >> 1;
		for (int i = 0; i < 2; i++)
		{
			int x = left ? pos[i].X + 40 : pos[i].X + 334;
			pos[i] = new System.Drawing.Point(x, pos[i].Y + 146 + row * 96 + i * 48);
		}
	}

	public uint getOutputChipNumber()
	{
		if (this.Os == OS.ENTROPIC)
		{
			// The chip number is the top byte of RuntimeCfg minus 20. For example, a top byte of
			// 22 gives chip 2. Other OS values always report chip 0.
			return (this.RuntimeCfg >> 24) - 20U;
		}
		return 0U;
	}

	public void setOutputChipNumber(uint instance)
	{
		if (this.Os == OS.ENTROPIC)
		{
			// Inverse of getOutputChipNumber: the lower 24 bits are kept and instance+20 replaces
			// the top byte, so instance 1 stores a top byte of 21.
			this.RuntimeCfg = (this.RuntimeCfg & 0x00FFFFFFU) | ((instance + 20U) << 24);
		}
	}

	
	public DevOutput[] Port;

	
	public uint ProdFw
	{
		get
		{
			return this.m_fw;
		}
	}

	
	public uint ProdCfg
	{
		get
		{
			return this.m_cfg;
		}
	}

	
	public virtual uint RuntimeFw
	{
		get
		{
			return m_runtimeFw;
		}
		set
		{
			m_runtimeFw = value;
		}
	}

	
	public virtual uint RuntimeCfg
	{
		get
		{
			return m_runtimeCfg;
		}
		set
		{
			m_runtimeCfg = value;
		}
	}

	
	public int DiseqcMask
	{
		get
		{
			return m_maskDiseqc;
		}
		set
		{
			m_maskDiseqc = value;
		}
	}

	
	public int OutputMask
	{
		get
		{
			return m_maskOutput;
		}
		set
		{
			m_maskOutput = value;
		}
	}

	
	/// <summary>
	/// Picks the group mask used for shared output. The loop only tests whether the DiSEqC mask has
	/// any bit set.
	/// </summary>
	public int GroupMask
	{
		get
		{
			int bits = 0;
			for (uint mask = (uint)m_maskDiseqc; mask != 0U; mask >>= 1)
			{
				bits += (int)(mask & 1U);
			}
			if (m_maskDiseqc != m_maskOutput && bits > 0)
			{
				// The DiSEqC mask is preferred only when the output mask is a single bit from 1 to
				// 8 and differs from it. For example, with DiSEqC 3 and output 2, the result is 2
				// only if no current item uses mask 3 but some use mask 2; otherwise it is 3.
				switch (m_maskOutput)
				{
					case 1:
					case 2:
					case 4:
					case 8:
						{
							if (this.CurrentChannelConfig != null)
							{
								if (this.CurrentChannelConfig.getItemsCount((uint)m_maskDiseqc) == 0)
								{
									if (this.CurrentChannelConfig.getItemsCount((uint)m_maskOutput) > 0)
									{
										return m_maskOutput;
									}
								}
							}
							return m_maskDiseqc;
						}
				}
			}
			return m_maskOutput;
		}
	}

	
	public CRange Range
	{
		get
		{
			return this.m_range;
		}
		// Before storing the range, the device's bandwidth, output frequency and AGC limits are
		// copied into it, so the value must not be null and is changed by this call.
		set
		{
			value.BandwidthMin = this.m_bwMin;
			value.BandwidthMax = this.m_bwMax;
			value.OutFreqMin = this.m_outFreqMin;
			value.OutFreqMax = this.m_outFreqMax;
			value.AgcCorrection = this.m_agcCorrection;
			this.m_range = value;
		}
	}

	
	public int LegacyMask
	{
		get
		{
			return this.m_legacyMask;
		}
		set
		{
			this.m_legacyMask = value;
		}
	}

	
	public bool SupportModeDyn;

	
	public bool SupportModeDynInde;

	
	public bool SupportModeDynShared;

	
	public bool SupportModeDynLegacy;

	
	public bool SupportModeFix;

	
	public bool SupportModeFixInde;

	
	public bool SupportModeFixShared;

	
	public bool SupportModeFixLegacy;

	
	public bool SupportChain;

	
	public bool SupportWideBand;

	
	public bool SupportRemap;

	
	public bool SupportDlnb;

	public CDevConfig Config;

	public CDevChannel Channel;

	
	/// <summary>
	/// Maps Config.Mode to one of the channel tables. SatCR is never returned here, and any other
	/// mode gives null, which the callers below test for.
	/// </summary>
	public CDevChannel.Config CurrentChannelConfig
	{
		get
		{
			CDevChannel.MODE mode = this.Config.Mode;
			if (mode == CDevChannel.MODE.FIXED)
			{
				return this.Channel.Fixed;
			}
			if (mode == CDevChannel.MODE.DYNAMIC)
			{
				return this.Channel.Dynamic;
			}
			if (mode != CDevChannel.MODE.ALIGN)
			{
				return null;
			}
			return this.Channel.Align;
		}
	}

	public virtual CDevice.IDatabase RuntimeDB
	{
		set
		{
			// Only the first non-null database fills RefDB; later assignments keep that snapshot,
			// so dfltConfig keeps comparing against the first database state.
			this.m_database = value;
			if (value != null)
			{
				if (this.RefDB == null)
				{
					this.RefDB = value.ToArray();
				}
				value.configure(this);
			}
		}
	}

	
	/// <summary>
	/// Minimum spacing between user bands, which checkConfig uses as its warning threshold; only
	/// ENTROPIC depends on the mode, needing 3 only in dynamic mode.
	/// </summary>
	public int UbGapMin
	{
		get
		{
			OS os = this.Os;
			if (os == OS.MXLLORNEREX)
			{
				return 0;
			}
			if (os == OS.ENTROPIC)
			{
				int result;
				if (this.Config.Mode != CDevChannel.MODE.DYNAMIC)
				{
					result = 0;
				}
				else
				{
					result = 3;
				}
				return result;
			}
			if (os != OS.BROADCOM)
			{
				return 0;
			}
			return 4;
		}
	}

	
	public bool Errors
	{
		get
		{
			// Without a current channel table the device counts as having errors. Otherwise only
			// available entries are checked.
			CDevChannel.Config currentChannelConfig = this.CurrentChannelConfig;
			if (currentChannelConfig == null)
			{
				return true;
			}
			foreach (DB_DEV_Config config in currentChannelConfig.cfg)
			{
				if (config.Available && config.Errors != null)
				{
					return true;
				}
			}
			return false;
		}
	}

	
	public bool Warnings
	{
		get
		{
			// Same rules as Errors, applied to the warning text.
			CDevChannel.Config currentChannelConfig = this.CurrentChannelConfig;
			if (currentChannelConfig == null)
			{
				return true;
			}
			foreach (DB_DEV_Config config in currentChannelConfig.cfg)
			{
				if (config.Available && config.Warnings != null)
				{
					return true;
				}
			}
			return false;
		}
	}

	
	public DataRange DacAttenuation
	{
		get
		{
			return this.m_dacAttenuation;
		}
		set
		{
			this.m_dacAttenuation = value;
		}
	}

	
	public DataRange PowerThreshold
	{
		get
		{
			return this.m_pThreshold;
		}
		set
		{
			this.m_pThreshold = value;
		}
	}

	public CAgcCorrection AGC
	{
		get
		{
			return this.m_agcCorrection;
		}
	}

	public override string ToString()
	{
		string result;
		switch (this.Item)
		{
			// Two item numbers get fixed display names; every other item shows its number.
			case 5376:
				result = "SES 5532-09";
				return result;
			case 5377:
				result = "SES 5532-19";
				return result;
		}
		result = this.Item.ToString();
		return result;
	}

	/// <summary>
	/// The old input and the current four input assignments are captured before anything changes. A
	/// switch between the wideband and quattro families carries those assignments into the new map
	/// layout and loads default LOFs for the new family, with false for quattro and true for
	/// wideband.
	/// </summary>
	public void setInput(CDevConfig.INPUT newInput)
	{
		CDevConfig.INPUT input = this.Config.Input;
		InputConfig inputConfig = this.getInputConfig();
		if (this.Config.isWideBand() && newInput >= CDevConfig.INPUT.QUATTRO_A && newInput <= CDevConfig.INPUT.QUATTRO_ABCD)
		{
			this.Config.Input = newInput;
			this.setInputConfig(inputConfig);
			DevInput devInput = CVersion.Instance().getDefLOFs(this.RuntimeCfg, false);
			if (devInput != null)
			{
				this.m_delta = devInput;
			}
		}
		else if (this.Config.isQuattro() && newInput >= CDevConfig.INPUT.WIDEBAND_A && newInput <= CDevConfig.INPUT.WIDEBAND_A + 96)
		{
			this.Config.Input = newInput;
			this.setInputConfig(inputConfig);
			DevInput devInput2 = CVersion.Instance().getDefLOFs(this.RuntimeCfg, true);
			if (devInput2 != null)
			{
				this.m_delta = devInput2;
			}
		}
		// After an input change, the map halves are rebalanced. Entries equal to 15 are refilled
		// from the entry four slots away, and the half that the new input does not use is set to
		// 15. The ±4 offset only lines up with half when the map has 8 entries.
		if (input != newInput)
		{
			int[] inputMap = this.Config.InputMap;
			for (int entry = 0; entry < inputMap.Length; entry++)
			{
				int half = inputMap.Length / 2;
				switch (newInput)
				{
					case CDevConfig.INPUT.QUATTRO_A:
					case CDevConfig.INPUT.QUATTRO_C:
					case CDevConfig.INPUT.WIDEBAND_A:
					case CDevConfig.INPUT.WIDEBAND_C:
						if (entry < half)
						{
							if (inputMap[entry] == 15)
							{
								inputMap[entry] = inputMap[entry + 4];
							}
						}
						else
						{
							inputMap[entry] = 15;
						}
						break;
					case CDevConfig.INPUT.QUATTRO_B:
					case CDevConfig.INPUT.QUATTRO_D:
					case CDevConfig.INPUT.WIDEBAND_B:
					case CDevConfig.INPUT.WIDEBAND_D:
						if (entry >= half)
						{
							if (inputMap[entry] == 15)
							{
								inputMap[entry] = inputMap[entry - 4];
							}
							// Each entry in the second half also sets its partner in the first
							// half to 15. This runs after the partner was already visited, so the
							// first half ends as all 15.
							inputMap[entry - 4] = 15;
						}
						break;
					default:
						if (entry < half && inputMap[entry] == 15)
						{
							inputMap[entry] = inputMap[entry + 4];
						}
						if (entry >= half && inputMap[entry] == 15)
						{
							inputMap[entry] = inputMap[entry - 4];
						}
						break;
				}
			}
			this.Config.Input = newInput;
		}
	}

	
	public void setOutput(CDevChannel.MODE mode, CDevConfig.OUTPUT output)
	{
		// A single-port device cannot be independent, so it falls back to shared.
		if (output == CDevConfig.OUTPUT.INDEPENDENT_ALL)
		{
			output = ((this.Port.Length != 1) ? output : CDevConfig.OUTPUT.SHARED);
		}
		if (mode == CDevChannel.MODE.FIXED)
		{
			// Fixed mode turns into ALIGN when any align entry is available, so the mode stored
			// below can differ from the argument.
			foreach (DB_DEV_Config config in this.Channel.Align.cfg)
			{
				if (config.Available)
				{
					mode = CDevChannel.MODE.ALIGN;
					break;
				}
			}
		}
		this.Config.Mode = mode;
		this.Config.Output = output;
		// Chaining and remap are enabled only in dynamic mode, and any remap selection is cleared
		// in the other modes.
		this.Config.Chained = (mode == CDevChannel.MODE.DYNAMIC);
		this.Config.EnableRemap = (mode == CDevChannel.MODE.DYNAMIC);
		if (mode != CDevChannel.MODE.DYNAMIC)
		{
			this.Config.Remap = false;
		}
		int groupMask;
		if (output == CDevConfig.OUTPUT.INDEPENDENT_ALL)
		{
			groupMask = 0;
			foreach (DevOutput port in this.Port)
			{
				groupMask |= port.Mask;
			}
		}
		else
		{
			groupMask = this.GroupMask;
		}
		// For independent output, each entry moves to the mask of the first port that overlaps its
		// old group. For shared output, every entry with a non-zero group gets the shared mask,
		// and entries with group 0 stay unassigned.
		foreach (DB_DEV_Config config in this.CurrentChannelConfig.cfg)
		{
			if (output == CDevConfig.OUTPUT.INDEPENDENT_ALL)
			{
				int group = config.Group;
				foreach (DevOutput port in this.Port)
				{
					if ((port.Mask & group) != 0)
					{
						config.Group = port.Mask;
						break;
					}
				}
			}
			else if (output == CDevConfig.OUTPUT.SHARED)
			{
				if (config.Group != 0)
				{
					config.Group = groupMask;
				}
			}
		}
		this.checkLegacyFlags();
	}

	
	public void setLegacy()
	{
		this.Config.Legacy = !this.Config.Legacy;
	}

	
	public void setRemap()
	{
		this.Config.Remap = !this.Config.Remap;
	}

	
	public void setDlnb()
	{
		this.Config.Dlnb = !this.Config.Dlnb;
	}

	
	/// <summary>
	/// Sums DAC attenuation and power threshold, for example -10 and -5 give -15. A sum of exactly
	/// zero, including when both are null, returns -26 instead.
	/// </summary>
	public float signalLevel()
	{
		decimal level = 0m;
		if (this.m_dacAttenuation != null)
		{
			level += this.m_dacAttenuation.Data;
		}
		if (this.m_pThreshold != null)
		{
			level += this.m_pThreshold.Data;
		}
		if (level != 0m)
		{
			return (float)level;
		}
		return -26f;
	}

	
	protected int[] RefDB
	{
		get
		{
			return this.m_dbRef;
		}
		set
		{
			this.m_dbRef = value;
		}
	}

	
	/// <summary>
	/// Validates cfg[index] only against earlier entries that share a group bit, and stops at the
	/// first problem found. The error fires when index is EN50494 and at least 8 earlier
	/// overlapping entries are EN50494. The gap is the centre distance minus half of both
	/// bandwidths. For example, 1210 and 1240 with bandwidth 36 each give 30-36=-6, an error. 1210
	/// and 1280 give 70-36=34, which is then tested against UbGapMin.
	/// </summary>
	protected virtual void checkConfig(DB_DEV_Config[] cfg, int index)
	{
		int en50494 = 0;
		for (int i = 0; i < index; i++)
		{
			if ((cfg[index].Group & cfg[i].Group) != 0)
			{
				if (((int)cfg[i]._Standard & 2) != 0)
				{
					en50494++;
					if (((int)cfg[index]._Standard & 2) != 0 && en50494 >= 8)
					{
						cfg[index].Errors = "Too many User Band configured in EN50494";
						return;
					}
				}
				double gap = Math.Abs(decimal.ToDouble(cfg[index].Frequency - cfg[i].Frequency));
				gap -= (cfg[i].Bandwidth + cfg[index].Bandwidth) * 0.5;
				if (gap < 0.0)
				{
					// Channel numbers in the messages are one-based.
					cfg[index].Errors = "Overlap with Channel " + (i + 1);
					return;
				}
				if (gap < this.UbGapMin)
				{
					cfg[index].Warnings = "Overlap with Channel " + (i + 1);
					return;
				}
			}
		}
	}

	
	public void checkConfig(DB_DEV_Config config)
	{
		CDevChannel.Config currentChannelConfig = this.CurrentChannelConfig;
		if (currentChannelConfig != null)
		{
			DB_DEV_Config[] cfg = currentChannelConfig.cfg;
			// A null config gives group -1, whose bits match every group, so the whole table is
			// rechecked.
			int group = config != null ? config.Group : -1;
			for (int i = 0; i < cfg.Length; i++)
			{
				if (cfg[i].Available && (cfg[i].Group & group) != 0)
				{
					// Old messages are cleared before each recheck. Entries are visited in
					// ascending order because each one is compared only with the entries before
					// it.
					cfg[i].Warnings = null;
					cfg[i].Errors = null;
					this.checkConfig(cfg, i);
				}
			}
			this.checkLegacyFlags();
		}
	}

	
	/// <summary>
	/// Compares the device with the snapshot taken when the first database was assigned, so
	/// RuntimeDB must have been set before this is called.
	/// </summary>
	public bool dfltConfig()
	{
		int[] bdRef = this.RefDB;
		return this.m_database.compare(this, bdRef);
	}

	
	/// <summary>
	/// True when the production cfg is newer than the one running on the device.
	/// </summary>
	public bool possibleUpdate()
	{
		return this.m_cfg > this.RuntimeCfg;
	}

	
	/// <summary>
	/// Compares the values above their lowest 8 bits. For example, 0x0102 and 0x0105 match and give
	/// false, while 0x0102 and 0x0202 give true.
	/// </summary>
	public bool isPartialSupported()
	{
		return this.m_cfg >> 8 != this.RuntimeCfg >> 8;
	}

	
	public void ToLocalFile()
	{
		// One dialog is kept per device, so the last chosen file is remembered between saves.
		if (this.m_dialog == null)
		{
			this.m_dialog = new CFileDialog();
		}
		CFileDialog.EXT[] extFilters = new CFileDialog.EXT[]
		{
			CFileDialog.EXT.TXT,
			CFileDialog.EXT.DSQ,
			CFileDialog.EXT.BIN,
			CFileDialog.EXT.LNB
		};
		CDevChannel.Config currentChannelConfig = this.CurrentChannelConfig;
		if (currentChannelConfig == null || currentChannelConfig.mode == CDevChannel.MODE.DYNAMIC)
		{
			// Dropping the last filter removes the LNB format in dynamic mode or when there is no
			// current table.
			System.Array.Resize<CFileDialog.EXT>(ref extFilters, extFilters.Length - 1);
		}
		CFileDialog.File fileName = this.m_dialog.save("Save Configuration File", extFilters);
		if (fileName != null)
		{
			this.m_dialog.Previous = fileName;
			CFileDialog.EXT ext = fileName.ext;
			if (ext == CFileDialog.EXT.TXT)
			{
				this.m_database.ToTxtFile(this, fileName.name);
				return;
			}
			if (ext == CFileDialog.EXT.BIN)
			{
				this.m_database.ToBinFile(this, fileName.name);
				return;
			}
			if (ext == CFileDialog.EXT.DSQ)
			{
				this.m_database.ToDsqFile(this, fileName.name);
				return;
			}
			if (ext != CFileDialog.EXT.LNB)
			{
				return;
			}
			this.m_database.ToLnbFile(this, fileName.name);
		}
	}

	
	public virtual CRequest ToDsq(string friendlyName)
	{
		return this.m_database.ToDsq(this, friendlyName);
	}

	
	public virtual bool supportLZ()
	{
		return false;
	}

	
	public virtual uint readSize()
	{
		return 31U;
	}

	
	/// <summary>
	/// A port supports legacy at startup only when its mask overlaps the legacy mask and neither
	/// the align nor the fixed table uses those bits. For example, legacy mask 3 and port mask 2
	/// give bits 2, and the result is true only if both tables have no items on 2. An index past
	/// the last port gives false.
	/// </summary>
	public bool supportLegacyAtStartup(int outputIndex)
	{
		if (this.m_legacyMask > 0)
		{
			DevOutput[] port = this.Port;
			if (outputIndex < port.Length)
			{
				uint legacyBits = (uint)(port[outputIndex].Mask & this.m_legacyMask);
				if (legacyBits != 0U)
				{
					CDevChannel channel = this.Channel;
					if (channel != null)
					{
						CDevChannel.Config align = channel.Align;
						if (align != null && align.getItemsCount(legacyBits) > 0)
						{
							return false;
						}
						CDevChannel.Config @fixed = this.Channel.Fixed;
						if (@fixed != null && @fixed.getItemsCount(legacyBits) > 0)
						{
							return false;
						}
						return true;
					}
				}
			}
		}
		return false;
	}

	
	/// <summary>
	/// True when any port qualifies; a legacy mask of zero or below short-circuits to false.
	/// </summary>
	public bool supportLegacyAtStartup()
	{
		if (this.m_legacyMask > 0)
		{
			for (int outputIndex = 0; outputIndex < this.Port.Length; outputIndex++)
			{
				if (this.supportLegacyAtStartup(outputIndex))
				{
					return true;
				}
			}
		}
		return false;
	}

	
	public int getItemsCount(uint outMask)
	{
		CDevChannel.Config currentChannelConfig = this.CurrentChannelConfig;
		if (currentChannelConfig != null)
		{
			return currentChannelConfig.getItemsCount(outMask);
		}
		return 0;
	}

	
	/// <summary>
	/// The legacy selection is forced off whenever no port can support it, so Config.Legacy never
	/// stays on while unsupported.
	/// </summary>
	protected void checkLegacyFlags()
	{
		if (this.Config != null)
		{
			this.Config.SupportLegacy = this.supportLegacyAtStartup();
			if (!this.Config.SupportLegacy)
			{
				this.Config.Legacy = false;
			}
		}
	}

	
	/// <summary>
	/// Replaces all four channel tables with count fresh entries, each built with its own index, so
	/// earlier entries are discarded.
	/// </summary>
	protected void createChannels(int count)
	{
		this.Channel.Align.cfg = new DB_DEV_Config[count];
		this.Channel.Fixed.cfg = new DB_DEV_Config[count];
		this.Channel.Dynamic.cfg = new DB_DEV_Config[count];
		this.Channel.SatCR.cfg = new DB_DEV_Config[count];
		for (int i = 0; i < count; i++)
		{
			this.Channel.Align.cfg[i] = new DB_DEV_Config(i);
			this.Channel.Fixed.cfg[i] = new DB_DEV_Config(i);
			this.Channel.Dynamic.cfg[i] = new DB_DEV_Config(i);
			this.Channel.SatCR.cfg[i] = new DB_DEV_Config(i);
		}
	}

	
	private DevInput m_delta;

	
	private uint m_runtimeFw;

	
	private uint m_runtimeCfg;

	
	private int m_maskDiseqc;

	
	private int m_maskOutput;

	
	private DataRange m_dacAttenuation;

	private DataRange m_pThreshold;

	
	/// <summary>
	/// Reference snapshot from the first assigned database; see RuntimeDB.
	/// </summary>
	private int[] m_dbRef;

	
	protected int m_bwMin;

	
	protected int m_bwMax;

	
	protected int m_outFreqMin;

	
	protected int m_outFreqMax;

	
	protected CAgcCorrection m_agcCorrection;

	
	private CFileDialog m_dialog;

	
	private CRange m_range;

	
	private DevInput m_quattro;

	
	/// <summary>
	/// Bits of outputs that may run in legacy mode; supportLegacyAtStartup treats zero or below as
	/// none.
	/// </summary>
	private int m_legacyMask;

	
	private CDevice.IDatabase m_database;

	
	/// <summary>
	/// Production firmware and cfg from the constructor; this class never changes them, and they
	/// are compared with the runtime values.
	/// </summary>
	private uint m_fw;

	
	private uint m_cfg;
}
