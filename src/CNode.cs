using System;
using System.Collections.Generic;

/// <summary>
/// One command of a script. The keyword's prototype (built without tokens) parses a line into a
/// new node; the nodes of a script or of a block body are a list linked through Next.
/// </summary>
public abstract class CNode
{
    protected Global m_global;
    protected Param[] m_params;

    protected CNode(Global global, String[] param)
    {
        m_global = global;
        if (param != null)
        {
            m_params = new Param[param.Length];
            for (int i = 0; i < param.Length; i++)
                m_params[i] = Param.get(param, i);
        }
    }

    public CNode Next { get; set; }

    /// <summary>Token i of the line, Param.None past its end.</summary>
    public Param this[int i]
    {
        get
        {
            return (m_params != null && i >= 0 && i < m_params.Length && m_params[i] != null) ? m_params[i] : Param.None;
        }
    }

    /// <summary>The node of a line, or null when the line is not a valid form of this command.</summary>
    public abstract CNode parse(String[] param);

    public abstract void run();

    /// <summary>Tokens from start on: operand (operator operand)*, operands constants or variables.</summary>
    protected bool checkOperation(int start)
    {
        int count = (m_params == null ? 0 : m_params.Length) - start;
        if (count < 1 || (count & 1) == 0)
            return false;
        for (int i = 0; i < count; i++)
        {
            Param p = this[start + i];
            if ((i & 1) == 0 ? (p.type != Param.TYPE.CSTE && p.type != Param.TYPE.VAR) : (p.type != Param.TYPE.OP || p.op == Param.OP.ASSIGN))
                return false;
        }
        return true;
    }

    /// <summary>Value of the operation from start on, left to right.</summary>
    protected int evaluate(int start)
    {
        Dictionary<String, int> dict = m_global.Dict;
        int result = this[start].value(dict);
        for (int i = start + 1; i + 1 < m_params.Length; i += 2)
            result = Param.apply(this[i].op, result, this[i + 1].value(dict));
        return result;
    }

    /// <summary>Writes to the programmer's console while the script's log is on.</summary>
    protected void output(String text)
    {
        if (!m_global.Print)
            return;
        if (m_global.Timestamp)
            text = DateTime.Now.ToString("HH:mm:ss.fff ") + text;
        if (m_global.Pic != null)
            m_global.Pic.log(text);
        else
            Console.WriteLine(text);
    }

    protected void dump()
    {
        foreach (KeyValuePair<String, int> v in m_global.Dict)
            output(v.Key + " = " + v.Value);
    }
}

/// <summary>Does nothing: the head of a block body.</summary>
public class CNodeEmpty : CNode
{
    public CNodeEmpty(Global global)
        : base(global, null)
    {
    }

    public override CNode parse(String[] param)
    {
        return this;
    }

    public override void run()
    {
    }
}
