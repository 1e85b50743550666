/*
 * Implements the programmer command in four forms. A named setting such as 'voltage 13' sends one
 * configuration command, a single keyword reads a value from the programmer, 'reset' resets it,
 * and 'timings' with five values writes timings. parse decides the form from the token count and
 * the lookup tables, and records it in m_cfg, m_get, m_reset or m_params. run checks those fields
 * in that order and performs the first one set. Read results are logged, and firmware and power
 * values also go to $pic.
 */
using System;
using System.Collections.Generic;

public class CNodePic : CNode
{
    /// <summary>
    /// Lookup tables mapping the accepted argument texts to programmer settings and read kinds.
    /// They are rebuilt by every constructor call, including the one inside parse.
    /// </summary>
    private CfgArgument[]   m_cfgArg;
    private GetArgument[]   m_getArg;
    /// <summary>
    /// A successful parse sets at most one of m_cfg, m_get and m_reset; if none is set, run takes
    /// the timings branch.
    /// </summary>
    private CPic.CFG        m_cfg;
    private GET             m_get;
    private bool            m_reset;

    public CNodePic(Global global)
        : base(global, null)
    {
        m_cfg = CPic.CFG.INVALID;
        m_get = GET.NOTHING;
        m_reset = false;

        m_cfgArg = new CfgArgument[7]
        {
            new CfgArgument("voltage", "0", CPic.CFG.CFG_SET_0V),
            new CfgArgument("voltage", "13", CPic.CFG.CFG_SET_13V),
            new CfgArgument("voltage", "18", CPic.CFG.CFG_SET_18V),
            new CfgArgument("22kHz", "on", CPic.CFG.CFG_SET_22kHz_ON),
            new CfgArgument("22kHz", "off", CPic.CFG.CFG_SET_22kHz_OFF),
            new CfgArgument("LNB_loop", "on", CPic.CFG.CFG_SET_LNB_LOOP_ON),
            new CfgArgument("LNB_loop", "off", CPic.CFG.CFG_SET_LNB_LOOP_OFF),
        };

        m_getArg = new GetArgument[5]
        {
            new GetArgument("firmware", GET.FIRMWARE),
            new GetArgument("status", GET.STATUS),
            new GetArgument("voltages", GET.VOLTAGES),
            new GetArgument("timings", GET.TIMINGS),
            new GetArgument("powered", GET.POWER)
        };
    }


    public override CNode parse(String[] param)
    {
        int i;
        CNodePic node = new CNodePic(m_global);

        // With two tokens, a read keyword is checked before reset. 'timings' alone is therefore a
        // read, while seven tokens starting with 'timings' is a write.
        if (param.Length == 2)
        {
            int j = 0;
            foreach (GetArgument arg in m_getArg)
            {
                if (param[1] == arg.param)
                {
                    node.m_get = m_getArg[j].get;
                    return node;
                }
                j++;
            }

            if (param[1] == "reset")
            {
                node.m_reset = true;
                return node;
            }
        }

        if (param.Length == 3)
        {
            i = 0;
            foreach (CfgArgument arg in m_cfgArg)
            {
                // The setting name and its value must match the same table row. For example,
                // '22kHz off' selects CFG_SET_22kHz_OFF, while '22kHz 13' matches nothing.
                if ((param[1] == arg.param) && (param[2] == m_cfgArg[i].value))
                {
                    node.m_cfg = m_cfgArg[i].cfg;
                    return node;
                }
                i++;
            }
        }

        // Seven tokens give five timing values at indices 2 to 6. Each of these must be a constant
        // or a variable, while tokens 0 and 1 are stored without checks.
        if ((param.Length == 7) && (param[1] == "timings"))
        {
            node.m_params = new Param[param.Length];
            i = 0;
            if (i < param.Length)
            {
                do
                {
                    Param mparam = Param.get(param, i);
                    if (i > 1)
                    {
                        Param.TYPE pType = mparam.type;
                        if ((pType != Param.TYPE.CSTE) && (pType != Param.TYPE.VAR))
                        {
                            return null;
                        }
                    }
                    node.m_params[i] = mparam;
                    i++;
                }
                while (i < param.Length);
            }

            return node;
        }
        return null;
    }


    public override void run()
    {
        // Stays -1 unless a read produces a number, so $pic is written only for firmware and
        // power.
        int value = -1;
        uint[] timings;
        Dictionary<String, int> dict = null;

        CPic.CFG cFG = m_cfg;
        if (cFG != CPic.CFG.INVALID)
        {
            output("NODE PROG " + cFG);
            m_global.Pic.send_cmd(m_cfg, false);
            return;
        }

        GET get = m_get;
        if (get != GET.NOTHING)
        {
            String sValue = null;

            output("NODE PROG " + get);
            switch (get)
            {
                case GET.FIRMWARE:
                    value = m_global.Pic.read_firmware();
                    // The firmware word is formatted with '.' as the separator.
                    sValue = CStringConverter.firmware((ushort)value, '.');
                    break;
                case GET.STATUS:
                    sValue = m_global.Pic.read_status().ToString();
                    break;
                case GET.VOLTAGES:
                    double[] voltages = m_global.Pic.read_voltages();
                    sValue = (voltages != null) ? CStringConverter.JoinDoubles(voltages, voltages.Length) : "";
                    break;
                case GET.TIMINGS:
                    timings = m_global.Pic.read_timings();
                    sValue = (timings != null) ? CStringConverter.JoinUInts(timings, timings.Length) : "";
                    break;
                case GET.POWER:
                    value = m_global.Pic.DevicePowered ? 1 : 0;
                    // Power is logged as 'Plugged' or 'NOT Plugged' and stored as 1 or 0.
                    sValue = ((value != 0) ? "" : "NOT ") + "Plugged";
                    break;
                default:
                    break;
            }
            output(sValue);
            if (value >= 0)
            {
                m_global.Dict["$pic"] = value;
            }
            return;
        }

        if (m_reset != false)
        {
            output("NODE PROG Reset");
            m_global.Pic.reset_programmer();
            return;
        }

        {
            int i;
            int len = m_params.Length;
            // One value per token after 'timings', each cast to uint; for example, seven tokens
            // give five timings.
            timings = new uint[len - 2];
            i = 2;
            do
            {
                if (i >= len)
                {
                    break;
                }
                dict = m_global.Dict;
                timings[i - 2] = (uint)this[i].value(dict);
                i++;
            }
            while (true);

            output("NODE PROG Set Timings   " + (timings != null ? CStringConverter.JoinUInts(timings, timings.Length) : ""));
            m_global.Pic.send_timings(timings);
        }
    }

    class CfgArgument
    {
        public string param;
        public string value;
        public CPic.CFG cfg;

        public CfgArgument(string _param, string _value, CPic.CFG _cfg)
        {
            param = _param;
            value = _value;
            cfg = _cfg;
        }
    }

    class GetArgument
    {
        public string param;
        public GET get;

        public GetArgument(string _param, GET _get)
        {
            param = _param;
            get = _get;
        }
    }

    /// <summary>
    /// The values are single flags used one at a time; NOTHING marks that no read was parsed.
    /// </summary>
    private enum GET
    {
        NOTHING = 0,
        FIRMWARE = 1,
        STATUS = 2,
        VOLTAGES = 4,
        TIMINGS = 8,
        POWER = 16
    }
}
