/*
 * Implements the DB script command. With the argument load, it reads the device probe from the
 * programmer and fills two global tables of channel configurations, one for each standard. With
 * available, frequency or pin, it answers a query against one of those tables instead. The load
 * step has to come first: each query sets an error code in $errno while m_global.Probe is null.
 * Query results go to $return and failures go to $errno.
 */
using System;
using System.Collections.Generic;

public class CNodeDB : CNode
{
    private CNodeDB(Global global, String[] param)
        : base(global, param)
    {
    }


    public CNodeDB(Global global)
        : base(global, null)
    {
    }


    /// <summary>
    /// Accepts either exactly 'DB load' or a query of the form 'DB available|frequency|pin
    /// &lt;standard&gt; [&lt;slot&gt;]'. The standard must be a constant or a variable, and the
    /// slot may also be absent. Any other shape returns null.
    /// </summary>
    public override CNode parse(String[] param)
    {
        CNodeDB node;
        int count = param.Length;

        if (count == 2)
        {
            if (param[1] == "load")
            {
                return new CNodeDB(m_global, param);
            }
        }
        else
        {
            if (count >= 3)
            {
                if (((param[1] != "available") && (param[1] != "frequency")) && (param[1] != "pin"))
                {
                    return null;
                }

                node = new CNodeDB(m_global, param);
                Param.TYPE pType = node[2].type;
                if ((pType != Param.TYPE.CSTE) && (pType != Param.TYPE.VAR))
                {
                    return null;
                }

                // A missing fourth token shows up as type NONE and is accepted here.
                pType = node[3].type;
                if ((((pType != Param.TYPE.NONE) && (pType != Param.TYPE.CSTE)) && (pType != Param.TYPE.VAR)))
                {
                    return null;
                }
                return node;
            }
        }
        return null;
    }


    public override void run()
    {
        Global global;
        DB_DEV_Config[] cfg;
        DB_DEV_Config local2;
        int i;
        int j;
        int k;
        int index;
        int ub;
        DB_DEV_Config config3;
        DB_DEV_Config[] configArray2;
        uint channel;
        CVersion.Probe probe;
        CDevice[] deviceArray;
        CDevChannel.Config local1;

        if (this[1].var == "load")
        {
            output("NODE DB Load");
            // Both tables are cleared first, so entries from an earlier load never remain after a
            // failed or non-dynamic load.
            for (int entry = 0; entry < m_global.EN50494.Length; entry++)
                m_global.EN50494[entry] = null;
            for (int entry = 0; entry < m_global.EN50607.Length; entry++)
                m_global.EN50607[entry] = null;

            global = m_global;
            // The probe is stored globally before it is checked, so later queries see it; the
            // failure path below clears it again.
            m_global.Probe = global.Version.load(global.Pic, null);
            probe = m_global.Probe;
            if (probe != null)
            {
                deviceArray = probe.Devices;
                if ((deviceArray != null) && (deviceArray.Length != 0))
                {
                    local1 = deviceArray[0].CurrentChannelConfig;
                    if (local1 == null)
                    {
                        m_global.Dict["$errno"] = -2147467261;
                        return;
                    }
                    // Only a dynamic channel configuration fills the tables. Any other mode leaves
                    // them cleared but keeps the probe, and sets no error.
                    if (local1.mode != CDevChannel.MODE.DYNAMIC)
                    {
                        return;
                    }

                    channel = 0;
                    // The map is a bitmask of EN50607 slots. A map of 0 becomes -1, which has all
                    // 32 bits set, so matching entries take slots 0, 1, 2 and so on in order. A
                    // map of 0b1010 puts the first matching entry in slot 1 and the second in slot
                    // 3.
                    i = unchecked((int)(local1.map));
                    if (i == 0)
                    {
                        index = -1;
                    }
                    else
                    {
                        index = unchecked((int)((uint)i));
                    }

                    j = unchecked((int)((uint)index));
                    k = 0;
                    configArray2 = local1.cfg;
                    if (k < configArray2.Length)
                    {
                        do
                        {
                            local2 = configArray2[k];
                            // An entry is used only when it is available and shares at least one
                            // group bit with the probe.
                            if (local2.Available)
                            {
                                global = m_global;
                                if ((global.Probe.Group & local2.Group) != 0)
                                {
                                    // EN50494 entries are packed densely from index 0, in the
                                    // order they appear.
                                    if ((local2._Standard & STANDARD.EN50494) != STANDARD.INVALID)
                                    {
                                        m_global.EN50494[channel] = local2;
                                        channel++;
                                    }

                                    config3 = local1.cfg[k];
                                    // An EN50607 entry goes to the lowest bit still set in j, and
                                    // that bit is then cleared. Once j reaches 0, further EN50607
                                    // entries are skipped.
                                    if (((config3._Standard & STANDARD.EN50607) != STANDARD.INVALID) && j != 0)
                                    {
                                        int bit = -1;
                                        for (i = 0; i < 0x20; i++)
                                        {
                                            if (((1 << i) & j) != 0)
                                            {
                                                bit = i;
                                                break;
                                            }
                                        }

                                        m_global.EN50607[bit] = config3;
                                        j &= ~(1 << bit);
                                    }
                                }
                            }
                            k++;
                            configArray2 = local1.cfg;
                        }
                        while (k < configArray2.Length);
                    }
                    return;
                }
            }

            // Reached when no probe or no device was found: an error code is set and the probe is
            // dropped, so later queries fail.
            m_global.Dict["$errno"] = -2147467259;
            m_global.Probe = null;
            return;
        }

        if (m_global.Probe == null)
        {
            m_global.Dict["$errno"] = -2147467262;
            return;
        }

        if ((this[2] != null) && (this[3] != null))
        {
            int standard;
            string str;
            Dictionary<String, int> dict = m_global.Dict;
            // A standard of 1 selects the EN50494 table and 2 selects EN50607; any other value
            // sets an argument error.
            standard = this[2].value(dict);
            if (standard == 2)
            {
                global = m_global;
                cfg = global.EN50607;
            }
            else
            {
                if (standard != 1)
                {
                    m_global.Dict["$errno"] = -2147024809;
                    return;
                }
                global = m_global;
                cfg = global.EN50494;
            }

            dict = global.Dict;
            // The slot is 1-based. A slot of 0 is allowed and means no slot, and values up to
            // cfg.Length are accepted so that cfg[ub - 1] stays in range.
            ub = this[3].value(dict);
            if (ub > cfg.Length || ub < 0)
            {
                m_global.Dict["$errno"] = -2147024809;
            }
            else
            {
                str = this[1].var;
                output("NODE DB " + str);
                if (this[1].var == "available")
                {
                    dict = m_global.Dict;
                    // For available, the count comes from Module1.countAvailable over the chosen
                    // table and the slot value.
                    dict["$return"] = (int)Module1.countAvailable(cfg, ub);
                }
                else if (this[1].var == "frequency")
                {
                    // Slot 0 or an empty table entry yields frequency 0. Otherwise the entry's
                    // Frequency is returned; for example, slot 3 reads cfg[2].
                    int frequency = 0;
                    if (ub != 0)
                    {
                        config3 = cfg[ub - 1];
                        if (config3 != null)
                        {
                            frequency = (int)config3.Frequency;
                        }
                    }
                    dict = m_global.Dict;
                    dict["$return"] = frequency;
                }
                else
                {
                    if (this[1].var == "pin")
                    {
                        // 0x100 is returned when there is no slot, or no entry at that slot.
                        int pin = 0x100;
                        if (ub != 0)
                        {
                            config3 = cfg[ub - 1];
                            if (config3 != null)
                            {
                                pin = config3.Pin;
                            }
                        }
                        dict = m_global.Dict;
                        dict["$return"] = pin;
                    }
                    else
                    {
                        m_global.Dict["$errno"] = -2147024809;
                    }
                }
            }
            return;
        }

        // Reached when either argument is missing.
        m_global.Dict["$errno"] = -2147024809;
    }
}
