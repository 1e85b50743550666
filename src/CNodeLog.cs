/*
 * Implements the log command. start switches the global Print flag on, stop switches it off, and
 * time sets the global Timestamp flag.
 */
using System;

public class CNodeLog : CNode
{
    private CNodeLog(Global global, String[] param)
        : base(global, param)
    {
    }


    public CNodeLog(Global global)
        : base(global, null)
    {
    }


    public override CNode parse(String[] param)
    {
        // Exactly one of the three keywords is accepted; anything else returns null.
        if (param.Length == 2)
        {
            if (((param[1] == "start") || (param[1] == "time")) || (param[1] == "stop"))
            {
                return new CNodeLog(m_global, param);
            }
        }
        return null;
    }


    public override void run()
    {
        String value = this[1].@var;
        if (value == "start")
        {
            m_global.Print = true;
            output("NODE Log Start");
        }
        else
        {
            if (value == "stop")
            {
                m_global.Print = false;
                output("NODE Log Stop");
            }
            else
            {
                if (value == "time")
                {
                    output("NODE Log Time");
                    // Nothing in this command clears Timestamp again.
                    m_global.Timestamp = true;
                }
            }
        }
    }
}
