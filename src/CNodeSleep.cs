/*
 * Implements a sleep command whose argument is multiplied by a scale fixed at construction, giving
 * a time in milliseconds.
 */
using System;

public class CNodeSleep : CNode
{
    private int m_scale;


    private CNodeSleep(Global global, int scale, String[] param)
        : base(global, param)
    {
        m_scale = scale;
    }


    public CNodeSleep(Global global, int scale)
        : base(global, null)
    {
        m_scale = scale;
    }


    public override CNode parse(String[] param)
    {
        CNodeSleep node = new CNodeSleep(m_global, m_scale, param);
        Param.TYPE pType = node[1].type;
        if ((pType == Param.TYPE.CSTE) || (pType == Param.TYPE.VAR))
        {
            return node;
        }
        return null;
    }


    public override void run()
    {
        String str;
        int value = this[1].value(m_global.Dict);
        int mScale = m_scale;
        // Scale 1 is shown as ms and 0x3e8 (1000) as s. Other scales show as a multiplier; for
        // example, scale 10 with value 5 logs '5x10ms'.
        switch (mScale)
        {
            case 1:
                {
                    str = "ms";
                    break;
                }
            case 0x3e8:
                {
                    str = "s";
                    break;
                }
            default:
                {
                    str = "x" + mScale + "ms";
                    break;
                }
        }
        output("NODE Sleep " + value + str);
        // The wait is scale times value milliseconds; for example, scale 1000 with value 2 sleeps
        // 2000.
        Module1.Sleep((uint)(m_scale * value));
    }
}
