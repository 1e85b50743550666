/*
 * Base for the if, repeat and while blocks, holding the body sequence and a Condition that
 * subclasses override. The base Condition is always false.
 */
using System;

public abstract class CNodeSequence : CNode
{
    protected CNode m_seq;


    /// <summary>
    /// Parsed instances start with a CNodeEmpty body, while instances built from only the global
    /// get null.
    /// </summary>
    protected CNodeSequence(Global global, String[] param)
        : base(global, param)
    {
        m_seq = new CNodeEmpty(global);
    }


    public CNodeSequence(Global global)
        : base(global, null)
    {
        m_seq = null;
    }
    #region Properties

    public CNode Sequence
    {
        get { return m_seq; }
    }

    public virtual bool Condition
    {
        get { return false; }
    }

    #endregion

    #region Methods

    protected bool parse()
    {
        return checkOperation(1);
    }


    protected bool evaluate()
    {
        bool cond = (evaluate(1) != 0) ? true : false;
        return cond;
    }

    #endregion
}
