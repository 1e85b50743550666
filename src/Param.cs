using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// One token of a script line: a constant (decimal, 0x hex, or a byte given as two hex digits
/// where a frame expects bytes), a variable ($name), an operator or a plain word.
/// </summary>
public class Param
{
    public enum TYPE { NONE, CSTE, VAR, OP, WORD }

    /// <summary>Operators, evaluated left to right without precedence; comparisons give 1 or 0.</summary>
    public enum OP { NONE, ASSIGN, ADD, SUB, MUL, DIV, MOD, AND, OR, XOR, SHL, SHR, EQ, NE, LT, LE, GT, GE, LAND, LOR }

    private static readonly Dictionary<String, OP> OPERATORS = new Dictionary<String, OP>
    {
        { "=", OP.ASSIGN }, { "+", OP.ADD }, { "-", OP.SUB }, { "*", OP.MUL }, { "/", OP.DIV }, { "%", OP.MOD },
        { "&", OP.AND }, { "|", OP.OR }, { "^", OP.XOR }, { "<<", OP.SHL }, { ">>", OP.SHR },
        { "==", OP.EQ }, { "!=", OP.NE }, { "<", OP.LT }, { "<=", OP.LE }, { ">", OP.GT }, { ">=", OP.GE },
        { "&&", OP.LAND }, { "||", OP.LOR }
    };

    /// <summary>Index past the end of a line: no type, value 0.</summary>
    public static readonly Param None = new Param();

    public TYPE type;
    public OP op;
    public String var;
    private int m_value;

    private Param()
    {
        type = TYPE.NONE;
        op = OP.NONE;
        var = "";
    }

    /// <summary>A constant given by its token, such as a byte of a frame.</summary>
    public Param(String token, int value)
    {
        type = TYPE.CSTE;
        op = OP.NONE;
        var = token;
        m_value = value;
    }

    public static Param get(String[] tokens, int i)
    {
        if (tokens == null || i < 0 || i >= tokens.Length)
            return None;
        String token = tokens[i];
        Param p = new Param();
        p.var = token;
        int value;
        if (token.Length > 1 && token[0] == '$')
            p.type = TYPE.VAR;
        else if (OPERATORS.TryGetValue(token, out p.op))
            p.type = TYPE.OP;
        else if (token.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                 && int.TryParse(token.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
        {
            p.type = TYPE.CSTE;
            p.m_value = value;
        }
        else if (int.TryParse(token, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value))
        {
            p.type = TYPE.CSTE;
            p.m_value = value;
        }
        else
            p.type = TYPE.WORD;
        return p;
    }

    /// <summary>A constant's value, or a variable's value in dict (0 while it is not set).</summary>
    public int value(Dictionary<String, int> dict)
    {
        int v;
        if (type == TYPE.CSTE)
            return m_value;
        if (type == TYPE.VAR && dict != null && dict.TryGetValue(var, out v))
            return v;
        return 0;
    }

    public static int apply(OP op, int a, int b)
    {
        switch (op)
        {
            case OP.ADD: return a + b;
            case OP.SUB: return a - b;
            case OP.MUL: return a * b;
            case OP.DIV: return a / b;
            case OP.MOD: return a % b;
            case OP.AND: return a & b;
            case OP.OR: return a | b;
            case OP.XOR: return a ^ b;
            case OP.SHL: return a << b;
            case OP.SHR: return a >> b;
            case OP.EQ: return a == b ? 1 : 0;
            case OP.NE: return a != b ? 1 : 0;
            case OP.LT: return a < b ? 1 : 0;
            case OP.LE: return a <= b ? 1 : 0;
            case OP.GT: return a > b ? 1 : 0;
            case OP.GE: return a >= b ? 1 : 0;
            case OP.LAND: return (a != 0 && b != 0) ? 1 : 0;
            case OP.LOR: return (a != 0 || b != 0) ? 1 : 0;
        }
        throw new InvalidOperationException("operator " + op);
    }
}
