/*
 * Implements a test command that evaluates the expression after the command name and stores 1 or 0
 * in $test.
 */
using System;

public class CNodeTest : CNode
{
    private CNodeTest(Global global, String[] param)
        : base(global, param)
    {
    }


    public CNodeTest(Global global)
        : base(global, null)
    {
    }


    public override CNode parse(String[] param)
    {
        CNodeTest node;
        int     count = param.Length;

        // Only an even token count is accepted, such as two or four tokens, before checkOperation
        // validates the expression starting at token 1.
        if ((count >= 2) && ((count & 1) == 0))
        {
            node = new CNodeTest(m_global, param);
            if (node.checkOperation(1) == false)
            {
                return null;
            }
            return node;
        }
        return null;
    }


    public override void run()
    {
        int value = evaluate(1);
        output("NODE Test " + value);
        bool cond = (value != 0) ? true : false;
        m_global.Dict["$test"] = cond ? 1 : 0;
    }
}
