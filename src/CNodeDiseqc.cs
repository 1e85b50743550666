/*
 * Implements a script command that sends a DiSEqC frame given as byte tokens and stores the
 * decoded answer. run evaluates the tokens into a byte array and lets CProbeFilter.find pick the
 * filter object that recognises that frame. It then sends the frame through the programmer and
 * passes the reply to the filter's onAnswer. The chosen filter is kept in m_filter, which onSend
 * reads when printing. On success the one value the filter exposes is written to $return; on
 * failure an error code goes to $errno.
 */
using System;

public class CNodeDiseqc : CNode
{
    /// <summary>
    /// Set by run on each execution; null until the first run.
    /// </summary>
    private CFilter m_filter;


    private CNodeDiseqc(Global global, String[] param)
        : base(global, param)
    {
        m_filter = null;
    }


    public CNodeDiseqc(Global global)
        : base(global, null)
    {
        m_filter = null;
    }


    /// <summary>
    /// Logs an outgoing frame together with the filter name, relying on run having set m_filter
    /// beforehand.
    /// </summary>
    public virtual void onSend(byte[] data)
    {
        String str = (data != null)
            ? CStringConverter.ToHex(data, data.Length)
            : "";
        output("NODE Diseqc " + m_filter.ToString() + " -> " + str);
    }


    /// <summary>
    /// Logs only the first size bytes of data, as hex.
    /// </summary>
    public virtual void onReceive(byte[] data, int size)
    {
        int len = size;
        output("  " + len.ToString() + " Bytes : " + CStringConverter.ToHex(data, size));
    }


    public override CNode parse(String[] param)
    {
        // At least one byte token is required after the command name.
        if (param.Length <= 1)
            return null;
        
        int i;
        CNodeDiseqc node = new CNodeDiseqc(m_global, param);
        byte value = new byte();
        i = 1;
        if (i < param.Length)
        {
            do
            {
                // Tokens that CDiseqcFile.parse recognises are replaced by constant parameters
                // holding the parsed byte. Other tokens keep the Param built by the constructor,
                // so they may still be variables.
                if (CDiseqcFile.parse(param[i], ref value))
                {
                    node.m_params[i] = new Param(param[i], value);
                }
                i++;
            }
            while (i < param.Length);
        }

        return node;
    }


    public override void run()
    {
        CFilter find;
        int i;
        int j;
        byte[] array;
        string str;
        int frame = m_params.Length;
        // frame holds the parameter count, so the array has one byte per token after the command
        // name; for example, four byte tokens give a 4-byte array.
        array = new byte[frame - 1];
        j = 1;
        if (j < frame)
        {
            do
            {
                // Each evaluated value is truncated to its low byte.
                byte value = (byte)this[j].value(m_global.Dict);
                array[j - 1] = value;
                j++;
            }
            while (j < m_params.Length);
        }

        find = CProbeFilter.find(array);
        m_filter = find;
        if (find == null)
        {
            str = (array != null)
                ? CStringConverter.ToHex(array, array.Length)
                : "";
            output("NODE Diseqc " + str + "(Frame not supported)\n[ERROR]");
            m_global.Dict["$errno"] = -2147467263;
        }
        else
        {
            // A non-zero result from onAnswer counts as failure.
            if (find.onAnswer(m_global.Pic.send_frame((CPic.Frame)find)) != 0)
            {
                output("[ERROR]");
                m_global.Dict["$errno"] = -2147467259;
            }
            else
            {
                // The result is chosen by exact runtime type. A subclass of one of these frame
                // types matches none of them and returns 0, as does any filter type not listed.
                i = 0;
                if (find.GetType() == typeof(CFrameUbAvail))
                {
                    i = (int)((CFrameUbAvail)find).Mask;
                }
                else
                {
                    if (find.GetType() == typeof(CFrameUbInUse))
                    {
                        i = (int)((CFrameUbInUse)find).Mask;
                    }
                    else
                    {
                        if (find.GetType() == typeof(CFrameUbPin))
                        {
                            i = (int)((CFrameUbPin)find).Mask;
                        }
                        else
                        {
                            if (find.GetType() == typeof(CFrameUbFreq))
                            {
                                i = ((CFrameUbFreq)find).Frequency;
                            }
                            else
                            {
                                if (find.GetType() == typeof(CFrameUbSwitches))
                                {
                                    i = ((CFrameUbSwitches)find).Switch;
                                }
                                else
                                {
                                    if (find.GetType() == typeof(CFrameGetTemperature))
                                    {
                                        i = ((CFrameGetTemperature)find).Temperature;
                                    }
                                    else
                                    {
                                        if (find.GetType() == typeof(CFrameGetChannelPower))
                                        {
                                            i = (int)((CFrameGetChannelPower)find).Power;
                                        }
                                        else
                                        {
                                            if (find.GetType() == typeof(CFrameGetGPADC))
                                            {
                                                i = ((CFrameGetGPADC)find).GPADC;
                                            }
                                            else
                                            {
                                                if (find.GetType() == typeof(CFrameGetCfgVersion))
                                                {
                                                    i = (int)((CFrameGetCfgVersion)find).Version;
                                                }
                                                else
                                                {
                                                    if (find.GetType() == typeof(CFrameGetSwVersion))
                                                    {
                                                        i = (int)((CFrameGetSwVersion)find).Version;
                                                    }
                                                    else
                                                    {
                                                        if (find.GetType() == typeof(CLornerexGetTemperature))
                                                        {
                                                            i = ((CLornerexGetTemperature)find).Temperature;
                                                        }
                                                        else
                                                        {
                                                            if (find.GetType() == typeof(CFrameGetOutputPort))
                                                            {
                                                                i = ((CFrameGetOutputPort)find).Port;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                output("[OK]");
                m_global.Dict["$return"] = i;
            }
        }
    }
}
