/*
 * Implements assignment. Token 0 names the variable, token 1 must be the assignment operator, and
 * the remaining tokens form an expression whose value is stored under that name in the global
 * dictionary.
 */
using System;

public class CNodeVar : CNode
{
    private CNodeVar(Global global, String[] param)
        : base(global, param)
    {
    }


    public CNodeVar(Global global)
        : base(global, null)
    {
    }


    public override CNode parse(String[] param)
    {
        CNodeVar node;
        int count = param.Length;

        // An odd count of at least three fits a name, an operator, and an expression of one value
        // plus operator-value pairs, such as three or five tokens.
        if ((count >= 3) && ((count & 1) != 0))
        {
            node = new CNodeVar(m_global, param);
            if (node[0].type != Param.TYPE.VAR)
            {
                return null;
            }
            if (node[1].op != Param.OP.ASSIGN)
            {
                return null;
            }
            if (!node.checkOperation(2))
            {
                return null;
            }
            return node;
        }
        return null;
    }


    public override void run()
    {
        int value = evaluate(2);
        output("NODE Variable " + m_params[0].var + " = " + value);
        m_global.Dict[m_params[0].var] = value;
    }
}
