/*
 * Implements a raw-frame command. Token 1 is the toggle flag, token 2 is passed to the frame as
 * its second constructor argument, and every later token is one byte to send. The frame is sent
 * without init or term, and only [OK] or [ERROR] is logged; no $errno or $return is set.
 */
using System;

public class CNodeFrame : CNode
{
    private CNodeFrame(Global global, String[] param)
        : base(global, param)
    {
    }


    public CNodeFrame(Global global)
        : base(global, null)
    {
    }


    public override CNode parse(String[] param)
    {
        int i;
        // At least four tokens are needed, so at least one data byte is present.
        if (param.Length <= 3)
            return null;

        CNodeFrame node = new CNodeFrame(m_global, param);
        Param param1 = node[1];
        byte value = new byte();
        Param.TYPE pType = param1.type;
        if ((pType != Param.TYPE.CSTE) && (pType != Param.TYPE.VAR))
        {
            return null;
        }

        param1 = node[2];
        pType = param1.type;
        if ((pType != Param.TYPE.CSTE) && (pType != Param.TYPE.VAR))
        {
            return null;
        }

        i = 3;
        if (i < param.Length)
        {
            do
            {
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
        // The send buffer holds one byte per token from index 3 on; for example, six tokens give
        // three bytes.
        CPic.Frame frame = new CPic.Frame(m_params.Length - 3, this[2].value(m_global.Dict));
        frame.init = false;
        frame.term = false;
        // Any non-zero toggle value turns toggle on.
        bool toggle = (this[1].value(m_global.Dict) != 0) ? true : false;
        frame.toggle = toggle;
        int i = 3;
        if (i < m_params.Length)
        {
            do
            {
                byte value = (byte)this[i].value(m_global.Dict);
                frame.send[i - 3] = value;
                i++;
            }
            while (i < m_params.Length);
        }

        output("NODE Frame send(" + CStringConverter.ToHex(frame.send) + "), receive(" + frame.receive + "), toggle(" + frame.toggle + ")");
        if (m_global.Pic.send_frame(frame) == null)
        {
            output("[ERROR]");
        }
        else
        {
            output("[OK]");
        }
    }
}
