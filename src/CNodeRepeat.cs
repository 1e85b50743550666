/*
 * Implements a repeat block whose Condition is true a fixed number of times after each run.
 */
using System;
using System.Collections.Generic;

public partial class CNodeRepeat : CNodeSequence
{
    private int m_start;
    private int m_stop;
    #region Properties

    /// <summary>
    /// Counts reads. After run sets m_start to 0 and m_stop to n, the first n reads return true and
    /// later ones false; for example, n = 3 gives true, true, true, false. An n of 0 or less never
    /// gives true.
    /// </summary>
    public override bool Condition
    {
        get
        {
            int i = m_start;
            m_start++;
            return (i < m_stop) ? true : false;
        }
    }

    #endregion

    #region Methods

    public override CNode parse(String[] param)
    {
        CNodeRepeat node = new CNodeRepeat(m_global, param);
        Param.TYPE  pType = node[1].type;
        if ((pType == Param.TYPE.CSTE) || (pType == Param.TYPE.VAR))
        {
            return node;
        }
        return null;
    }


    public override void run()
    {
        m_start = 0;
        Dictionary<String, int> dict = m_global.Dict;
        int value = this[1].value(dict);
        m_stop = value;
        output("NODE Repeat " + value);
    }

    #endregion
}
