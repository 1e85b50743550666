/*
 * Implements a random command with two forms. 'range a b' draws from Rand.Next(a, b), and 'in v1
 * v2 ...' picks one of the listed values. Either way the result is logged and stored in $random.
 */
using System;

public class CNodeRandom : CNode
{
    /// <summary>
    /// Number of listed values in the 'in' form; 0 selects the range form in run.
    /// </summary>
    private int m_count;


    private CNodeRandom(Global global, String[] param)
        : base(global, param)
    {
        m_count = 0;
    }


    public CNodeRandom(Global global)
        : base(global, null)
    {
        m_count = 0;
    }


    public override CNode parse(String[] param)
    {
        int       i;
        CNodeRandom node;

        if ((param.Length == 4) && (param[1] == "range"))
        {
            node = new CNodeRandom(m_global, param);
            i = 2;
            if (i < param.Length)
            {
                do
                {
                    Param.TYPE pType = node[i].type;
                    if (((pType != Param.TYPE.CSTE) && (pType != Param.TYPE.VAR)))
                    {
                        return null;
                    }
                    i++;
                }
                while (i < param.Length);
            }

            return node;
        }
        // The 'in' form needs at least two values, so m_count is never 0 for it.
        if ((param.Length >= 4) && (param[1] == "in"))
        {
            node = new CNodeRandom(m_global, param);
            i = 2;
            if (i < param.Length)
            {
                do
                {
                    Param.TYPE pType = node[i].type;
                    if (((pType != Param.TYPE.CSTE) && (pType != Param.TYPE.VAR)))
                    {
                        return null;
                    }
                    node.m_count++;
                    i++;
                }
                while (i < param.Length);
            }

            return node;
        }
        return null;
    }


    public override void run()
    {
        int     x;
        int     i;
        String str = "";
        
        int count = m_count;
        if (count == 0)
        {
            int     nRange = this[2].value(m_global.Dict);
            int pRange = this[3].value(m_global.Dict);
            // Random.Next excludes the upper bound, so 'range 1 6' yields 1 to 5. A lower bound
            // above the upper one makes Next throw.
            x = m_global.Rand.Next(nRange, pRange);
            str = nRange + " .. " + pRange;
        }
        else
        {
            // The index is uniform over the list and offset by 2 for the tokens before it. For
            // example, 'in 5 7 9' with index 1 reads token 3, giving 7.
            x = m_global.Rand.Next(0, count);
            x = this[x + 2].value(m_global.Dict);
            // The values are evaluated again only to build the log text.
            i = 2;
            if (i < m_params.Length)
            {
                do
                {
                    str = str + this[i].value(m_global.Dict).ToString() + " ";
                    i++;
                }
                while (i < m_params.Length);
            }
        }

        output("NODE Random [" + str + "]: " + x);
        m_global.Dict["$random"] = x;
    }
}
