/*
 * Two request frames read the two customer factory version blocks; they differ only in name and
 * command value. Each check_answer stores the data part of a successful answer through
 * getDataBuffer, or null after a failed check. Hex shows that buffer as hex text, or an empty
 * string when it is null.
 */
using System;
using System.ComponentModel;

public class CFrameGetCustFactory1 : CCrcFrame
{
    protected byte[] m_data;

    public CFrameGetCustFactory1()
        : base("Get Customer Factory Version-1", 149, 19)
    {
        Support[OS.LINUX] = 0x2010119u;
        Support[OS.LTE] = 11;
        Support[OS.WINDOWS] = 1048576u;
        Support[OS.LINUX2] = 1u;
        m_flag = 0x10000u;
    }

    [DisplayNameAttribute("Data"), CategoryAttribute("Response")]
    public string Hex { get { byte[] data = m_data; return (data == null) ? "" : CStringConverter.ToHex(data, data.Length); } }

    protected override int check_answer(byte[] answer)
    {
        byte[] t;
        int probe = base.check_answer(answer);
        // Null on failure makes Hex show an empty string rather than an older block.
        if(probe != 0) t = null;
        else t = getDataBuffer(answer);
        m_data = t;
        return probe;
    }
}

public class CFrameGetCustFactory2 : CCrcFrame
{
    protected byte[] m_data;

    public CFrameGetCustFactory2()
        : base("Get Customer Factory Version-2", 150, 19)
    {
        Support[OS.LINUX] = 0x2010119u;
        Support[OS.LTE] = 11;
        Support[OS.WINDOWS] = 1048576u;
        Support[OS.LINUX2] = 1u;
        m_flag = 0x10000u;
    }

    [CategoryAttribute("Response"), DisplayNameAttribute("Data")]
    public string Hex { get { byte[] data = m_data; return (data == null) ? "" : CStringConverter.ToHex(data, data.Length); } }

    protected override int check_answer(byte[] answer)
    {
        byte[] t;
        int probe = base.check_answer(answer);
        // As in block 1, a failed check clears the stored data.
        if(probe != 0) t = null;
        else t = getDataBuffer(answer);
        m_data = t;
        return probe;
    }
}
