/*
 * Each of the three block nodes has a private constructor that keeps a parsed line's tokens and a
 * public token-less one, the form a keyword's prototype is built with.
 */
using System;

public partial class CNodeIf
{
    private CNodeIf(Global global, String[] param)
        : base(global, param)
    {
    }

    public CNodeIf(Global global)
        : base(global)
    {
    }
}

public partial class CNodeWhile
{
    private CNodeWhile(Global global, String[] param)
        : base(global, param)
    {
    }

    public CNodeWhile(Global global)
        : base(global)
    {
    }
}

public partial class CNodeRepeat
{
    private CNodeRepeat(Global global, String[] param)
        : base(global, param)
    {
    }

    public CNodeRepeat(Global global)
        : base(global)
    {
    }
}
