/*
 * Implements an if block whose condition can be true at most once per run.
 */
using System;

public partial class CNodeIf : CNodeSequence
{
    private bool m_condition;
    #region Properties

    /// <summary>
    /// One-shot: true only if run has armed m_condition and the expression at token 1 still
    /// evaluates non-zero. Any read disarms the flag, so a second read returns false.
    /// </summary>
    public override bool Condition
    {
        get
        {
            bool cond = (m_condition && (evaluate(1) != 0)) ? true : false;
            m_condition = false;
            return cond;
        }
    }

    #endregion

    #region Methods

    public override CNode parse(String[] param)
    {
        CNodeIf node = new CNodeIf(m_global, param);
        return node.checkOperation(1) ? node : null;
    }


    public override void run()
    {
        m_condition = true;

        bool cond = (evaluate(1) != 0) ? true : false;
        output("NODE If " + cond);
    }

    #endregion
}
