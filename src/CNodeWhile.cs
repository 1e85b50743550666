/*
 * Implements a while block whose Condition re-evaluates the expression at token 1 on every read,
 * unlike the one-shot if.
 */
using System;

public partial class CNodeWhile : CNodeSequence
{
    #region Properties

    public override bool Condition
    {
        get
        {
            bool cond = (evaluate(1) != 0) ? true : false;
            return cond;
        }
    }

    #endregion

    #region Methods

    public override CNode parse(String[] param)
    {
        CNodeWhile node = new CNodeWhile(m_global, param);

        return node.checkOperation(1) ? node : null;
    }


    public override void run()
    {
        // Only logs token 1 as text; the loop test happens in Condition.
        String value = this[1].@var;
        output("NODE While " + value);
    }

    #endregion
}
