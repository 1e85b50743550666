/*
 * Wraps one binary setup record (CDbLornerexInternal, held in m_db) and moves its values between
 * that record and a CDevice. The constructors load the record; configure(CDevice) copies it into
 * the device's LO range, ports, channel tables and mode flags, and prepare copies the device's
 * current state back into the record. The exports, ToDsq and compare all run prepare before
 * serializing or comparing: ToLnbFile does so through ToTxtFile, and ToBinFile only when given a
 * device. Their output therefore reflects the device as edited, and they overwrite the stored
 * record. When loading failed, m_db is null and most public members return null or 0 or do
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using USB;
using UCIIP;

public class CDBLornerex : CDevice.IDatabase
{
    /// <summary>
    /// The loaded record that every getter, configure, prepare and export reads or writes. It is
    /// null after a failed load.
    /// </summary>
    private CDbLornerexInternal m_db;
    /// <summary>
    /// DLNB settings used by ToLnbFile. The first constructor builds them from its argument;
    /// otherwise ToLnbFile creates them on first use.
    /// </summary>
    private DLNB m_dlnb;
    /// <summary>
    /// Loads the record and also keeps a DLNB built from the one passed in, for later use by
    /// ToLnbFile.
    /// </summary>
    public CDBLornerex(byte[] db, DLNB dlnb)
    {
        m_db = new CDbLornerexInternal();
        // On a failed load the stored setup is dropped: the getters return null or 0, and
        // configure, the exports and compare do nothing.
        if (m_db.load(db) != 0)
        {
            m_db = null;
        }
        m_dlnb = new DLNB(dlnb);
    }
    /// <summary>
    /// Same load rule as the other constructor, but m_dlnb stays null until ToLnbFile needs it.
    /// </summary>
    public CDBLornerex(byte[] db)
    {
        m_db = new CDbLornerexInternal();
        if (m_db.load(db) != 0)
        {
            m_db = null; ;
        }
    }
    /// <summary>
    /// Record size taken from CDbLornerexInternal, available without a loaded instance.
    /// </summary>
    public static int Size { get {
            return CDbLornerexInternal.SIZE;
        } }
    public string Name
    {
        get {
            if (m_db == null)
            {
                return null;
            }
            // The name is stored as signed bytes. The string ends at the first zero byte, or at
            // the array end if there is none.
            sbyte[] name = m_db.odu_name;

            int count = name.Length;
            char[] characters = new char[count];

            // At the first zero, count becomes i, so the loop condition ends the loop on the next
            // step. Example: bytes 'A','B',0,'C' give count 2 and the string "AB".
            for (int i = 0; i < count; i++)
            {
                if (name[i] == 0)
                {
                    count = i;
                }
                characters[i] = (char)name[i];
            }

            return new string(characters, 0, count);
        }
        set
        {
            // Null values and values longer than 12 characters are silently ignored. Shorter names
            // are zero-padded to 12 bytes, and each char is cast to sbyte, so only its low byte is
            // kept.
            if (value != null && value.Length <= 12)
            {
                sbyte[] name = new sbyte[12];

                for (int i = 0; i < value.Length; i++)
                {
                    name[i] = (sbyte)value[i];
                }
                m_db.odu_name = name;
            }
        }
    }
    /// <summary>
    /// Returns 0 when no record is loaded, and the stored version word otherwise.
    /// </summary>
    public uint Version { get { if (m_db == null)
            {
                return 0;
            }
            return m_db.odu_ver; } }
    public DevInput Input
    {
        get {
            if (m_db == null)
            {
                return null;
            }
            // Builds the input description from the stored low/high LO pairs of input positions A
            // and B.
            return new DevInput(m_db.get_odu_inlo(POSITION.A), m_db.get_odu_inlo(POSITION.B));
        }
    }
    public DevOutput[] Output
    {
        get {
            if (m_db == null)
            {
                return null;
            }
            // The number of ports normally equals the number of set bits in the output mask.
            // Example: mask 0b0101 gives two ports.
            int outputs = m_db.odu_boot_output_mask;
            int outputCount = 0;
            for (uint bits = (uint)outputs; bits != 0; bits >>= 1)
            {
                outputCount += (int)(bits & 1);
            }

            int ports = outputCount;
            // Records whose version has upper 24 bits equal to 0x021B1800 skip the substitution
            // below. For all others, a single-output record with exactly two DiSEqC bits reports
            // one port per DiSEqC bit instead. Example: output mask 0b0001 and DiSEqC mask 0b0110
            // give two ports, masks 2 and 4.
            if (0x021B1800 != (m_db.odu_ver & 0xffffff00))
            {
                int diseqcCount = 0;
                for (uint bits = (uint)DiseqcMask; bits != 0; bits >>= 1)
                {
                    diseqcCount += (int)(bits & 1);
                }
                if (diseqcCount == 2 && outputCount == 1)
                {
                    outputs = DiseqcMask;
                    ports = diseqcCount;
                }
            }
            DevOutput[] dout = new DevOutput[ports];
            int port = 0;
            // Only the low four mask bits become entries, and each DevOutput receives the
            // single-bit mask of its position.
            for (int bit = 0; bit < 4; bit++)
            {
                if ((outputs & 1) != 0)
                {
                    dout[port] = new DevOutput(1 << bit, false);
                    port++;
                }
                outputs = outputs >> 1;
            }
            return dout;
        }
    }
    public int DiseqcMask
    {
        get {
            if (m_db == null)
            {
                return 0;
            }
            return m_db.odu_boot_diseqc_mask;
        }
    }
    public int OutputMask
    {
        get {
            if (m_db == null)
            {
                return 0;
            }
            return m_db.odu_boot_output_mask;
        }
    }
    /// <summary>
    /// The record's checksum, or 0 when nothing is loaded.
    /// </summary>
    public uint CRC32
    {
        get {
            if (m_db == null)
            {
                return 0;
            }
            return m_db.CRC32;
        }
    }
    /// <summary>
    /// Fills the device's four channel tables (alignment, dynamic, fixed, SatCR) from the record by
    /// table index. It needs a loaded record and the range already built by configure(CDevice),
    /// which is its only caller.
    /// </summary>
    private void configure(CRange range, CDevChannel channel)
    {
        DB_DEV_Config[] align = channel.Align.cfg;
        for (int i = 0; i < align.Length; i++)
        {
            DB_DEV_Config config = align[i];
            config.Range = range;
            // An alignment band counts as present only when the low 21 bits of its alignment word
            // are nonzero and it also has a fixed-frequency entry.
            config.Available = (m_db.get_odu_align(i) & 0x1fffff) != 0 && m_db.get_odu_freqx(i) != 0;
            config.Group = m_db.odu_boot_diseqc_mask;
            config.Frequency = m_db.get_odu_align_freq(i);
            config.Bandwidth = m_db.get_odu_align_bandwidth(i);

            int gain = m_db.get_odu_align_agc_gain(i);
            // A stored nonzero gain is applied as a fixed raw AGC only while the record's valid
            // flag for that index is clear. Otherwise the AGC is reset to zero.
            if (gain != 0 && !m_db.get_odu_align_agc_valid(i))
            {
                config.setRawAgc(gain, m_db.get_odu_align_agc_variable(i), false);
            }
            else
            {
                config.setRawAgc(0, false, false);
            }

            config.Position = m_db.get_odu_freqx_pos(i);
            config.Transponder = m_db[i];
            config.Polarization = m_db.get_odu_freqx_polarity(i);
        }
        // The stored channel-stacking mask becomes the dynamic table's remap map, which
        // configure(CDevice) later tests to set Remap.
        channel.Dynamic.map = (uint)m_db.odu_css_mask;
        DB_DEV_Config[] dynamic = channel.Dynamic.cfg;
        for (int i = 0; i < dynamic.Length; i++)
        {
            DB_DEV_Config config = dynamic[i];
            config.Range = range;
            bool en50494 = m_db.get_odu_css_50494(i);
            bool en50607 = m_db.get_odu_css_50607(i);
            config.Available = en50494 || en50607;
            // Both standard bits give EN50XXX and only the 494 bit gives EN50494. An entry with
            // neither bit is unavailable, but it is still labelled EN50607.
            if (en50494)
            {
                config._Standard = en50607 ? STANDARD.EN50XXX : STANDARD.EN50494;
            }
            else
            {
                config._Standard = STANDARD.EN50607;
            }

            config.Frequency = m_db.get_odu_ubx_freq(i);
            config.Group = m_db.get_odu_ubx_group(i);
            config.Bandwidth = m_db.get_odu_ubx_bandwidth(i);
            config.Pin = m_db.get_odu_ubx_pin(i);

            // Unlike the alignment table, dynamic entries take the stored AGC when the valid flag
            // is set, and are marked valid.
            if (m_db.get_odu_align_agc_valid(i))
            {
                config.setRawAgc(m_db.get_odu_align_agc_gain(i), m_db.get_odu_align_agc_variable(i), true);
            }
            else
            {
                config.setRawAgc(0, false, false);
            }
        }
        DB_DEV_Config[] fixedBands = channel.Fixed.cfg;
        for (int i = 0; i < fixedBands.Length; i++)
        {
            DB_DEV_Config config = fixedBands[i];
            config.Range = range;
            // Fixed bands are available only when the per-index default bit is set and the record
            // boots in fixed channel stacking.
            config.Available = m_db.get_odu_css_default(i) && m_db.odu_boot_fixed_css;

            config.Frequency = m_db.get_odu_ubx_freq(i);
            config.Group = m_db.get_odu_ubx_group(i);
            config.Bandwidth = m_db.get_odu_ubx_bandwidth(i);
            config.Pin = m_db.get_odu_ubx_pin(i);
            if (m_db.get_odu_align_agc_valid(i))
            {
                config.setRawAgc(m_db.get_odu_align_agc_gain(i), m_db.get_odu_align_agc_variable(i), true);
            }
            else
            {
                config.setRawAgc(0, false, false);
            }

            config.Position = m_db.get_odu_freqx_pos(i);
            config.Transponder = m_db[i];
            config.Polarization = m_db.get_odu_freqx_polarity(i);
        }
        DB_DEV_Config[] satcr = channel.SatCR.cfg;
        for (int i = 0; i < satcr.Length; i++)
        {
            DB_DEV_Config config = satcr[i];
            config.Range = range;
            config.Group = m_db.get_odu_ubx_group(i);
            // A SatCR entry is a stored alignment frequency above 300 that has no fixed-frequency
            // entry. It shares the alignment frequency and bandwidth slots with the alignment
            // table.
            config.Available = m_db.get_odu_align_freq(i) > 300 && m_db.get_odu_freqx(i) == 0;
            config.Frequency = m_db.get_odu_align_freq(i);
            config.Bandwidth = m_db.get_odu_align_bandwidth(i);
        }
    }
    
    /// <summary>
    /// Pushes the loaded record into the device and chooses its operating mode and output
    /// arrangement. It does nothing when no record is loaded.
    /// </summary>
    public virtual void configure(CDevice dev)
    {
        if (m_db != null)
        {
            dev.RuntimeCfg = Version;
            dev.DiseqcMask = DiseqcMask;
            dev.OutputMask = OutputMask;
            // The range is built from the Ku band and the stored STB LO pair before the private
            // configure runs, because that method stamps this range into every channel entry.
            dev.Range = new CRange(CBand.Ku(), m_db.odu_stblo);
            dev.Port = Output;

            if (dev.DacAttenuation != null)
            {
                dev.DacAttenuation.set(m_db.odu_boot_dac_atten);
            }

            if (dev.PowerThreshold != null)
            {
                dev.PowerThreshold.set(m_db.power_threshold);
                // A zero threshold disables the feature, and any other value enables it.
                dev.PowerThreshold.Enabled = m_db.power_threshold != 0;
            }
 
            configure(dev.Range, dev.Channel);
            CDevChannel.Config config;

            // Dynamic mode is chosen only when 494/607 commands are not ignored and at least one
            // of the two standard masks is nonzero. Otherwise the fixed-stacking boot flag picks
            // FIXED over ALIGN. Example: ignore flag clear and 50607 mask 0x3 give DYNAMIC.
            if ((m_db.odu_boot_ignore_494_607)
                || ((m_db.odu_css_50494 == 0)
                    && (m_db.odu_css_50607 == 0)))
            {
                if (m_db.odu_boot_fixed_css)
                {
                    dev.Config.Mode = CDevChannel.MODE.FIXED;
                    config = dev.Channel.Fixed;
                }
                else
                {
                    dev.Config.Mode = CDevChannel.MODE.ALIGN;
                    config = dev.Channel.Align;
                }
            }
            else
            {
                dev.Config.Mode = CDevChannel.MODE.DYNAMIC;
                config = dev.Channel.Dynamic;
            }

            // When the program allows static modes only, a dynamic choice is downgraded to fixed
            // stacking, and the fixed table becomes the one inspected below.
            if (Module1.STATIC_ONLY)
            {
                if (dev.Config.Mode == CDevChannel.MODE.DYNAMIC)
                {
                    dev.Config.Mode = CDevChannel.MODE.FIXED;
                    config = dev.Channel.Fixed;
                }
            }

            // Remap is on when the chosen table carries a nonzero map. Only the dynamic table has
            // its map set by this class.
            dev.Config.Remap = config.map != 0;
            dev.Config.Dlnb = m_db.dlnb_db_up_allowed;
            dev.Config.DlnbStatus.VersionID = m_db.dlnb_versionid;
            dev.Config.DlnbStatus.UpdatedOnce = m_db.dlnb_updated_once;
            dev.Config.DlnbStatus.HWID = m_db.dlnb_hwid;

            bool independent = false;
            bool legacy = m_db.odu_boot_legacy_mode;
            int outputs = m_db.odu_boot_output_mask;

            int count = 0;
            for (uint bits = (uint)outputs; bits != 0; bits >>= 1)
            {
                count += (int)(bits & 1);
            }

            // Outputs count as independent only with more than one output bit and some band whose
            // group is nonzero and differs from the whole output mask. Example: outputs 0b11 and a
            // band in group 1 make them independent, while group 3 or 0 does not.
            if (count > 1)
            {
                foreach (DB_DEV_Config band in config.cfg)
                {
                    if (band.Group != 0 && band.Group != outputs)
                    {
                        independent = true;
                    }
                }
            }

            // Dynamic mode always supports legacy, remapping and chaining and disables DLNB. Only
            // the output sharing depends on the bands.
            if (dev.Config.Mode == CDevChannel.MODE.DYNAMIC)
            {
                dev.Config.SupportLegacy = true;
                dev.Config.Legacy = legacy;
                dev.Config.EnableRemap = true;
                dev.Config.Chained = true;
                dev.Config.EnableDlnb = false;
                if (independent)
                {
                    dev.Config.Output = CDevConfig.OUTPUT.INDEPENDENT;
                }
                else
                {
                    dev.Config.Output = CDevConfig.OUTPUT.SHARED;
                }
            }
            else
            {
                // In the other modes a legacy record forces independent outputs. Legacy is kept
                // only when more than one output is enabled.
                dev.Config.Output = !independent && !legacy ? CDevConfig.OUTPUT.SHARED : CDevConfig.OUTPUT.INDEPENDENT;
                dev.Config.SupportLegacy = dev.supportLegacyAtStartup();
                dev.Config.Legacy = legacy && count > 1;
                dev.Config.EnableRemap = false;
                dev.Config.Chained = false;
                dev.Config.EnableDlnb = true;
            }

            // The input topology is derived from the port map by getInput, which requires the
            // record to be loaded, as it is here.
            dev.Config.Input = getInput();
            dev.Config.InputMap = m_db.odu_ports;
            dev.Config.SupportSky = m_db.allow_satcr;
        }
    }

    /// <summary>
    /// Writes the record as an INI-style text file with a comment after each value. prepare runs
    /// first, so the file shows the device's current state, and that state is also written into the
    /// record.
    /// </summary>
    public virtual void ToTxtFile(CDevice device, string filename)
    {
        if (m_db == null) return;
        prepare(device);
        StreamWriter writer = new StreamWriter(filename);

        writer.WriteLine("[ODU_VER]");
        // The version appears twice: as the firmware string from CStringConverter and as its
        // description.
        writer.WriteLine("version={0,-20}; {1}", CStringConverter.firmware(m_db.odu_ver, ','), (object)CVersion.Description(m_db.odu_ver));
        writer.WriteLine();

        writer.WriteLine("[ODU_NAME]");
        writer.WriteLine("name={0,-23}; symbolic name, can be obtained from BF 04 5A 1D, or when accessing memory", "\"" + CStringConverter.ToName(m_db.odu_name) + "\"");
        writer.WriteLine();

        writer.WriteLine("[ODU_LO]");
        writer.WriteLine("stb={0, 5},{1, -5}             ; values to enter for Set Top Box low and high LO", m_db.odu_stblo[BAND.LOW], m_db.odu_stblo[BAND.HIGH]);
        writer.WriteLine("input_a={0 ,5},{1, -5}         ; values for option input A - can be 0 for switches ", m_db.get_odu_inlo(POSITION.A)[BAND.LOW], m_db.get_odu_inlo(POSITION.A)[BAND.HIGH]);
        writer.WriteLine("input_b={0, 5},{1, -5}         ; values for option input B - can be 0 for switches ", m_db.get_odu_inlo(POSITION.B)[BAND.LOW], m_db.get_odu_inlo(POSITION.B)[BAND.HIGH]);
        writer.WriteLine();

        writer.WriteLine("[ODU_BOOT]");
        writer.WriteLine("fixed_css={0,-3}               ; yes\\no, if not, then device starts in dish alignment mode, if yes, fixed channel stacking", m_db.odu_boot_fixed_css ? "yes" : "no");
        writer.WriteLine("persistent_css={0,-3}          ; yes\\no, when yes, fixed channels stacking or alignment stacking is restored everytime channels are freed.", m_db.odu_boot_persistent_css ? "yes" : "no");
        writer.WriteLine("ignore_494_607={0,-3}          ; yes\\no  when yes, the device will ignore all 494\\607 command, and will stay in fixed channel stacking (it is a security)", m_db.odu_boot_ignore_494_607 ? "yes" : "no");
        writer.WriteLine("legacy_mode={0,-3}             ; if no fixed band, option might be to allow legacy mode starting", m_db.odu_boot_legacy_mode ? "yes" : "no");
        writer.WriteLine("diseqc_mask={0,-3}             ; indicates which Diseqc should be enabled from 1 to 15 generally ", m_db.odu_boot_diseqc_mask);
        writer.WriteLine("output_mask={0,-3}             ; indicates whether all outputs should be stacked on same or different output 0-1-2", m_db.odu_boot_output_mask);
        // Some optional keys are written for BROADCOM devices or when their stored value is set.
        // For other devices they are left out while unset.
        if (device.Os == OS.BROADCOM || (m_db.odu_boot_hsamp_input || m_db.odu_boot_hsamp_output))
        {
            writer.WriteLine("hsamp_input={0,-3}             ; indicate whether high sampling clock is used for ADC input", m_db.odu_boot_hsamp_input ? "yes" : "no");
            writer.WriteLine("hsamp_output={0,-3}            ; indicates whether high sampling clock is used for DAC output", m_db.odu_boot_hsamp_output ? "yes" : "no");
        }
        writer.WriteLine("agc_freeze_universal={0,-3}    ; indicates whether the AGC should be frozen when in universal mode or not", m_db.odu_boot_agc_freeze_universal ? "yes" : "no");
        writer.WriteLine("agc_freeze_css={0,-3}          ; indicates whether the AGC should be frozen when in CSS mode", m_db.odu_boot_agc_freeze_css ? "yes" : "no");
        writer.WriteLine("dac_atten={0,-3}               ; median value =15 - from 0 to 31", m_db.odu_boot_dac_atten);

        if (device.Os == OS.BROADCOM || (m_db.odu_boot_bs_not_cs))
        {
            writer.WriteLine("bs_not_cs={0,-3}               ; when in universal, indicates whether band stacking or channel stacking should be used", m_db.odu_boot_bs_not_cs ? "yes" : "no");
        }


        // AGC and power threshold are printed as at least five hex digits. The comment text says
        // only the 16 most significant bits of the AGC matter.
        writer.WriteLine("agc_input=0x{0,-12        }    ; AGC used when using frozen AGC - 16 MSB significant bits only", m_db.odu_agc.ToString("X5"));

        if (device.Os == OS.BROADCOM || m_db.power_threshold != 0)
        {
            writer.WriteLine("power_threshold=0x{0,-5  }     ; output gain amplification, 0x6A7D6 - +1.5dB, 0x8E01A - +4.0dB, 0xB2C69 - +6.0dB",  m_db.power_threshold.ToString("X5"));
        }


        writer.WriteLine("sat_cd={0,-3}                  ; if no, device answers to A and B command. If yes, device answers to C and D commands.", m_db.odu_boot_sat_cd ? "yes" : "no");
        writer.WriteLine("dlnb_db_up_allowed={0,-3}      ; when set does allow DB Updates over DLNB, otherwise DB updates prohibited this way", m_db.dlnb_db_up_allowed ? "yes" : "no");
        if (device.Os == OS.BROADCOM || m_db.bypass_out_filter)
        {
            writer.WriteLine("bypass_out_filter={0,-3}       ; when set does activate bypassing of output filter in order to reduce power consumption", m_db.bypass_out_filter ? "yes" : "no");
        }
        writer.WriteLine("sat_group={0,-3}               ; satellite group from 0 to 3 to address up to 16 satellites", m_db.odu_boot_sat_group);
        writer.WriteLine("sat_single_band={0,-3}         ; if no=>standard quattro or wide band LNB, if yes, 4 independant satellites", m_db.odu_boot_sat_single_band ? "yes" : "no");
        writer.WriteLine("allow_satcr={0,-3}             ; this indicates whether SatCR commands should be processed or not", m_db.allow_satcr ? "yes" : "no");
        writer.WriteLine("disable_power_savings={0,-3}   ; disabling of power savings reduces potential tuning time, even after long inactivity", m_db.disable_power_savings ? "yes" : "no");
        writer.WriteLine("lock_db_update={0,-3}          ; the database is locked so no way to upgrade it", m_db.lock_db_update ? "yes" : "no");
        if (m_db.dlnb_db_up_allowed)
        {
            writer.WriteLine("disable_dlnb_cwtone={0,-3}     ; disable the CW tone notification. Only DiSEqC 1.0 upgrade.", m_db.disable_dlnb_cwtone ? "yes" : "no");
        }

        writer.WriteLine("dlnb_versionid={0,-3}          ; tells the current version of DLNB update file received", m_db.dlnb_versionid);
        writer.WriteLine("dlnb_updated_once={0,-3}       ; indicates whether DLNB update was received once or not ( factory defaults).", m_db.dlnb_updated_once ? "yes" : "no");
        writer.WriteLine("dlnb_hwid={0,-3}               ; a value between 0 and 7 indicating a mask to which update applies. If 0, verification is disabled", m_db.dlnb_hwid);

        if (m_db.dlnb_tlf_hwid)
        {
            writer.WriteLine("dlnb_tlf_hwid={0,-3}\t          ; indicates DLNB hwid compare method.", m_db.dlnb_tlf_hwid ? "yes" : "no");
        }

        // reserved0 is printed only when nonzero, shifted left 13 bits so its 19 stored bits
        // appear left-aligned in a 32-bit word.
        if (m_db.reserved0 != 0)
        {
            writer.WriteLine("reserved0=0x{0,-12}    ; reserved0 (19 bits from left) for future use", (m_db.reserved0 << 13).ToString("X8"));
        }
        if (m_db.reserved1 != 0)
        {
            writer.WriteLine("reserved1=0x{0,-12}    ; 32-bits reserved1 for future use", m_db.reserved1.ToString("X8"));
        }
        writer.WriteLine();    

        writer.WriteLine("[ODU_MASK]");
        // Each 32-bit user-band mask is written as a range list produced by Module1.maskToRanges.
        writer.WriteLine("default={0,-16            }    ; give a range or explicit values for alignment, fixed channel stacking mode", Module1.maskToRanges((uint)m_db.odu_css_default));
        writer.WriteLine("50494={0,-16            }      ; give a range of user bands to be accessible for the 494 standard", Module1.maskToRanges((uint)m_db.odu_css_50494));
        writer.WriteLine("50607={0,-16            }      ; provide a range of user bands to be accessible for the 607 standard", Module1.maskToRanges((uint)m_db.odu_css_50607));
        if (m_db.odu_css_mask != 0)
        {
            writer.WriteLine("css_map_607={0,-16            }; provide a mapping for the channels", Module1.maskToRanges((uint)m_db.odu_css_mask));
        }
        writer.WriteLine();

        writer.WriteLine("[ODU_BAND]");
        // Writes the eight port-map entries comma-separated. This relies on odu_ports holding at
        // least eight values.
        writer.Write("map={0}", m_db.odu_ports[0]);
        for (int i = 1; i < 8; i++)
        {
            writer.Write(",{0}", m_db.odu_ports[i]);
        }
        writer.WriteLine("         ; map all the inputs to each of the ports");
        writer.WriteLine();
        writer.WriteLine("[ODU_UB_CSS]                ; provide the list of user bands for fixed stacking, 50494, 50607 stacking mode");
        // Every one of the 32 user-band slots with a nonzero entry gets a line. The help text
        // after it depends on the device's OS and on the device range's bandwidth limits.
        for (int i = 0; i < 32; i++)
        {
            if (m_db.get_odu_ubx(i) != 0)
            {
                writer.Write("UB{0,-2}={1,-20}   ; freq(MHz)", i + 1, Module1.userBandLine(m_db, i));                
                if (device.Os == OS.ENTROPIC)
                {
                    writer.Write(", group(2 to 6)");
                }

                if(device.Os == OS.BROADCOM)
                { 
                    writer.Write(", group(1 to 15)");                   
                }
                if(device.Os == OS.MXLLORNEREX)
                {
                    writer.Write(", group(1)");
                }


                writer.Write(", bw(" + device.Range.BandwidthMin + " to " + device.Range.BandwidthMax + " MHz), pin(dec)");
                if (device.Os == OS.ENTROPIC)
                {
                    writer.Write(", agc boost(-8192=-4dB, 0=0dB, 8192=+4dB)");
                }
                writer.WriteLine();
            }
        }
        writer.WriteLine();

        writer.WriteLine("[ODU_UB_ALIGN]              ; provide the list of user bands for alignment");
        for (int i = 0; i < 32; i++)
        {
            // Alignment bands use the same 21-bit test that configure uses to decide availability.
            if ((m_db.get_odu_align(i) & 0x1fffff) != 0)
            {
                writer.WriteLine("UB{0,-2}={1,-16}       ; frequency(MHz) , AGC(0-automatic, >0 : fixed gain), bandwidth(MHz)", i + 1, Module1.alignmentBandLine(m_db, i));    
            }
        }
        writer.WriteLine();

        writer.WriteLine("[ODU_FIXED_FREQ]");
        for (int i = 0; i < 32; i++)
        {
            // A fixed-frequency line is written when the slot has its default bit or a nonzero
            // fixed-frequency entry.
            if (m_db.get_odu_css_default(i) || m_db.get_odu_freqx(i) != 0)
            {
                writer.WriteLine("FREQ{0,-2}={1,-16}     ; satellite option, frequency, polarity : from option, polarity and bands are derived the IF", i + 1, Module1.fixedFrequencyLine(m_db, i));
            }
        }
        writer.WriteLine();

        writer.Close();
    }

    /// <summary>
    /// Writes the serialized record as raw bytes. With a null device the record is written as
    /// loaded, because prepare is skipped.
    /// </summary>
    public virtual void ToBinFile(CDevice device, string filename)
    {
        if (m_db == null) return;
        if (device != null)
        {
            prepare(device);
        }
        BinaryWriter writer = new BinaryWriter(File.Open(filename, FileMode.Create));
        writer.Write(m_db.serialize());
        writer.Close();
    }
    /// <summary>
    /// Builds a CWAES-compressed configuration request from the prepared record and writes one line
    /// per filter. No file is created when the request is null.
    /// </summary>
    public virtual void ToDsqFile(CDevice device, string filename)
    {
        if (m_db == null) return;
        prepare(device);
        CRequest request = CDeviceWriter.Config(COMPRESSION.CWAES, m_db.serialize());
        if (request != null)
        {
            CFilter filter = request.Filter;
            StreamWriter writer = new StreamWriter(filename);
            if (filter != null)
            {
                // The filters form a singly linked list through Next, and each SendBuffer becomes
                // one line in order.
                do
                {
                    writer.WriteLine(filter.SendBuffer);
                    filter = filter.Next;
                } while (filter != null);
            }
            writer.Close();
        }
    }

    /// <summary>
    /// Builds a DLNB update file. The device state reaches the record only through the ToTxtFile
    /// call, so nothing changes unless a text path is returned and the dialog is confirmed.
    /// </summary>
    public virtual void ToLnbFile(CDevice device, string filename)
    {
        if (m_db == null) return;
        string textFile = Module1.dlnbTextFile();
        if (textFile != null)
        {
            CfgFileData v = new CfgFileData();
            if (m_dlnb == null)
            {
                m_dlnb = new DLNB();
            }
            if (UCIIP.DLNBDlg.ShowModalDialog(m_dlnb))
            {
                // The text export runs before serializing, because it calls prepare and so updates
                // the record that is serialized next. The text file acts only as a temporary
                // companion and is deleted afterwards.
                ToTxtFile(device, textFile);
                v.data = m_db.serialize();
                // The OS and signal level are taken from the device just before generation,
                // overriding anything the dialog left in the DLNB settings.
                m_dlnb.os = device.Os;
                m_dlnb.signalLevel = device.signalLevel();
                ParseLib.genDlnbFile(filename, m_dlnb, v.data);
                if (textFile != null)
                {
                    File.Delete(textFile);
                }
            }

        }
    }
    /// <summary>
    /// Returns the CWAES request instead of writing a file. A given name replaces the stored name
    /// after prepare and stays in the record for later exports.
    /// </summary>
    public virtual CRequest ToDsq(CDevice device, string name)
    {
        if (m_db == null) return null;
        prepare(device);
        if (name != null)
        {
            Name = name;
        }
        return CDeviceWriter.Config(COMPRESSION.CWAES, m_db.serialize());
    }
    /// <summary>
    /// Classifies the input topology from the eight-entry port map. The first four entries form one
    /// group and the last four the other, and each group is scored by the number of distinct values
    /// below 15.
    /// </summary>
    public CDevConfig.INPUT getInput()
    {
        int[] odu_ports = m_db.odu_ports;
        bool samePorts = true;
        Dictionary<int, int> dictionary = new Dictionary<int, int>();
        Dictionary<int, int> dictionary2 = new Dictionary<int, int>();
        // Any map that is null or not exactly eight long is reported as UNKNOWN.
        if (odu_ports != null && odu_ports.Length == 8)
        {
            for (int i = 0; i < 4; i++)
            {
                if (odu_ports[i] < 15)
                {
                    dictionary[odu_ports[i]] = 1;
                }
                if (odu_ports[i + 4] < 15)
                {
                    dictionary2[odu_ports[i + 4]] = 1;
                }
                // samePorts stays true only if every entry matches its counterpart four places
                // later.
                samePorts = samePorts && odu_ports[i] == odu_ports[i + 4];
            }

            // Both groups with four distinct values give QUATTRO_ABCD. Example: 0,1,2,3,0,1,2,3.
            // The checks run in order, so the first match wins.
            if (((dictionary.Count == dictionary2.Count)
                && (dictionary.Count == 4)))
            {
                return CDevConfig.INPUT.QUATTRO_ABCD;
            }

            if (dictionary.Count == 4)
            {
                CDevConfig.INPUT input;
                // The sat_cd flag chooses the C/D naming over A/B in every branch below.
                if (!m_db.odu_boot_sat_cd)
                {
                    input = CDevConfig.INPUT.MONOGIC_A;
                }
                else
                {
                    input = CDevConfig.INPUT.MONOGIC_C;
                }
                return input;
            }

            if (dictionary2.Count == 4)
            {
                CDevConfig.INPUT input;
                if (!m_db.odu_boot_sat_cd)
                {
                    input = CDevConfig.INPUT.MONOGIC_B;
                }
                else
                {
                    input = CDevConfig.INPUT.MONOGIC_D;
                }
                return input;
            }

            if (((dictionary.Count == dictionary2.Count)
                && (dictionary.Count == 2)))
            {
                // Two distinct values in each group that repeat identically give WIDEBAND_ABCD.
                // Example: 0,1,0,1,0,1,0,1. Two values that differ between the groups give a
                // MONOGIC pair instead.
                if (samePorts)
                {
                    return CDevConfig.INPUT.WIDEBAND_ABCD;
                }
                CDevConfig.INPUT input;
                if (!m_db.odu_boot_sat_cd)
                {
                    input = CDevConfig.INPUT.MONOGIC_AB;
                }
                else
                {
                    input = CDevConfig.INPUT.MONOGIC_CD;
                }
                return input;
            }

            // Only one group with two distinct values gives a QUAD result for that group. Any
            // remaining pattern falls through to UNKNOWN.
            if (dictionary.Count == 2)
            {
                CDevConfig.INPUT input;
                if (!m_db.odu_boot_sat_cd)
                {
                    input = CDevConfig.INPUT.QUAD_A;
                }
                else
                {
                    input = CDevConfig.INPUT.QUAD_C;
                }
                return input;
            }

            if (dictionary2.Count == 2)
            {
                CDevConfig.INPUT input;
                if (!m_db.odu_boot_sat_cd)
                {
                    input = CDevConfig.INPUT.QUAD_B;
                }
                else
                {
                    input = CDevConfig.INPUT.QUAD_D;
                }
                return input;
            }
        }
        return CDevConfig.INPUT.UNKNOWN;
    }
    /// <summary>
    /// Returns the record through its explicit int[] conversion, or null when nothing is loaded. No
    /// prepare runs, so the array reflects the record as last loaded or prepared.
    /// </summary>
    public virtual int[] ToArray()
    {
        if (m_db == null) return null;
        return (int[])m_db;
    }
    /// <summary>
    /// Refreshes the record from the device and then compares it element by element with refDB. The
    /// stored record therefore changes even when the result is false.
    /// </summary>
    public virtual bool compare(CDevice device, int[] refDB)
    {
        if (m_db == null) return false;
        prepare(device);
        return System.Linq.Enumerable.SequenceEqual(refDB, (int[])m_db);
    }

    /// <summary>
    /// Rewrites the record from the device state. Masks and per-index tables are cleared first, so
    /// entries the device no longer marks available do not survive. It needs a loaded record; every
    /// caller checks that beforehand.
    /// </summary>
    private void prepare(CDevice dev)
    {
        CDevChannel channel = dev.Channel;
        m_db.odu_ver = dev.RuntimeCfg;
        m_db.odu_boot_legacy_mode = dev.Config.Legacy;
        m_db.odu_boot_diseqc_mask = dev.DiseqcMask;
        m_db.odu_boot_output_mask = dev.OutputMask;
        m_db.odu_stblo = dev.Range.Lo;
        CDevChannel.Config current = dev.CurrentChannelConfig;

        // With no current channel config this stays false, so the 494/607 commands are not
        // ignored; only a non-dynamic mode sets the ignore flag.
        m_db.odu_boot_ignore_494_607 = current != null && current.mode != CDevChannel.MODE.DYNAMIC;
        // The channel-stacking map is reset and restored only when remapping is on and a current
        // channel config exists.
        m_db.odu_css_mask = 0;

        m_db.dlnb_db_up_allowed = dev.Config.Dlnb;
        m_db.dlnb_versionid = dev.Config.DlnbStatus.VersionID;
        m_db.dlnb_updated_once = dev.Config.DlnbStatus.UpdatedOnce;
        m_db.dlnb_hwid = dev.Config.DlnbStatus.HWID;

        m_db.odu_boot_dac_atten = dev.DacAttenuation != null ? dev.DacAttenuation.get() : 0;
        m_db.power_threshold = dev.PowerThreshold != null ? dev.PowerThreshold.get() : 0;

        if (dev.Config.Remap && current != null)
        {
            m_db.odu_css_mask = (int)current.map;
        }
        // The input and LO setup is rewritten only when the device knows its input topology.
        // Otherwise the stored values are kept.
        if (dev.Config.Input != CDevConfig.INPUT.UNKNOWN)
        {
            Module1.writeInputSetup(m_db, dev.Config, dev.LOFs);
        }
        m_db.odu_css_default = 0;
        m_db.odu_css_50494 = 0;
        m_db.odu_css_50607 = 0;

        // The clearing length of each table is that table's own size in the device: alignment
        // words by the alignment table, user-band words by the dynamic table, fixed-frequency
        // words by the fixed table.
        for (int i = 0; i < channel.Align.cfg.Length; i++)
        {
            m_db.set_odu_align(i, 0);
        }
        for (int i = 0; i < channel.Dynamic.cfg.Length; i++)
        {
            m_db.set_odu_ubx(i, 0);
        }
        for (int i = 0; i < channel.Fixed.cfg.Length; i++)
        {
            m_db.set_odu_freqx(i, 0);
        }

        bool anyAlign = false;
        DB_DEV_Config[] align = channel.Align.cfg;
        for (int i = 0; i < align.Length; i++)
        {
            DB_DEV_Config config = align[i];
            if (config.Available)
            {
                anyAlign = true;
                // An available alignment band sets its default bit to the persistent-stacking
                // flag. That flag is not touched here, so it keeps its stored value.
                m_db.set_odu_css_default(i, m_db.odu_boot_persistent_css);
                m_db.set_odu_align_freq(i, config.Frequency);

                if (!config.AgcValid())
                {
                    m_db.set_odu_align_agc_gain(i, config.rawAGC());
                    m_db.set_odu_align_agc_variable(i, false);
                }

                m_db.set_odu_align_bandwidth(i, config.Bandwidth);
                // The transponder value selects the low or high band from the device range, and
                // that band is stored along with the position and polarization.
                BAND band = dev.Range[decimal.ToInt32(config.Transponder)];
                m_db.set_odu_freqx(i, config.Position, config.Polarization, band, config.Transponder);
            }
        }

        // SatCR entries run after the alignment loop and overwrite the alignment frequency and
        // bandwidth for the same index.
        if (dev.Config.SupportSky)
        {
            DB_DEV_Config[] satcr = channel.SatCR.cfg;
            for (int i = 0; i < satcr.Length; i++)
            {
                if (satcr[i].Available)
                {
                    m_db.set_odu_align_freq(i, satcr[i].Frequency);
                    m_db.set_odu_align_bandwidth(i, satcr[i].Bandwidth);
                }
            }
        }

        DB_DEV_Config[] dynamic = channel.Dynamic.cfg;
        for (int i = 0; i < dynamic.Length; i++)
        {
            DB_DEV_Config config = dynamic[i];
            if (config.Available && dev.Config.Mode == CDevChannel.MODE.DYNAMIC)
            {
                // The standard enum's bit 1 marks EN50494 and bit 0 marks EN50607, so EN50XXX sets
                // both. Dynamic entries are written only while the device is in dynamic mode.
                m_db.set_odu_css_50494(i, ((byte)config._Standard & 2) != 0);
                m_db.set_odu_css_50607(i, ((byte)config._Standard & 1) != 0);
                m_db.set_odu_ubx_freq(i, config.Frequency);
                m_db.set_odu_ubx_group(i, config.Group);
                m_db.set_odu_ubx_bandwidth(i, config.Bandwidth);
                m_db.set_odu_ubx_pin(i, config.Pin);

                if (config.AgcValid())
                {
                    m_db.set_odu_align_agc_value(i, config.rawAGC());
                    // The variable-AGC flag needs AGC bit 20 and an alignment frequency other than
                    // 300 at this index. This reads the frequency written by the earlier loops.
                    bool variable = config.AgcBit20() && m_db.get_odu_align_freq(i) != 300;
                    m_db.set_odu_align_agc_variable(i, variable);
                }
            }
        }

        bool anyFixed = false;
        DB_DEV_Config[] fixedBands = channel.Fixed.cfg;
        for (int i = 0; i < fixedBands.Length; i++)
        {
            DB_DEV_Config config = fixedBands[i];
            if (config.Available)
            {
                anyFixed = true;
                // Fixed bands always set their default bit, which can overwrite an alignment
                // band's bit at the same index, and their PIN is cleared.
                m_db.set_odu_css_default(i, true);
                m_db.set_odu_ubx_freq(i, config.Frequency);
                m_db.set_odu_ubx_group(i, config.Group);
                m_db.set_odu_ubx_bandwidth(i, config.Bandwidth);
                m_db.set_odu_ubx_pin(i, 0);

                if (config.AgcValid() && dev.Config.Mode != CDevChannel.MODE.DYNAMIC)
                {
                    m_db.set_odu_align_agc_value(i, config.rawAGC());
                    bool variable = config.AgcBit20() && m_db.get_odu_align_freq(i) != 300;
                    m_db.set_odu_align_agc_variable(i, variable);
                }

                BAND band = dev.Range[decimal.ToInt32(config.Transponder)];
                m_db.set_odu_freqx(i, config.Position, config.Polarization, band, config.Transponder);
            }
        }
        // Fixed channel stacking is stored as the boot mode only when some fixed band is available
        // and no alignment band is. Example: one fixed band and no alignment band set it.
        m_db.odu_boot_fixed_css = anyFixed && !anyAlign;
    }

}
