/*
 * Command that calls dump() on itself; parse hands back this same instance, since the command
 * takes no arguments.
 */
using System;

public class CNodeDump : CNode
{
    public CNodeDump(Global global)
        : base(global, null)
    {
    }


    public override CNode parse(String[] param)
    {
        return this;
    }


    public override void run()
    {
        dump();
    }
}
