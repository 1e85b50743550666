/*
 * Writes a customer factory version block. The parameterless constructor targets block 1 and the
 * bool constructor targets block 2; the bool's value is never read. DataLength resizes the payload
 * and Data fills it, and check_answer expects an acknowledgement.
 */
using System;
using System.ComponentModel;

public class CFrameSetCustFactory1 : CCrcFrame
{
    public CFrameSetCustFactory1()
        : base("Set Customer Factory Version-1", 151, 16, 1)
    {
        Support[OS.LTE] = 11;
        Support[OS.WINDOWS] = 1048576u;
        Support[OS.LINUX2] = 1u;
        m_flag = 0x10000u;
    }

    public CFrameSetCustFactory1(bool v2)
        : base("Set Customer Factory Version-2", 152, 16, 1)
    {
        Support[OS.LTE] = 11;
        Support[OS.WINDOWS] = 1048576u;
        Support[OS.LINUX2] = 1u;
        m_flag = 0x10000u;
    }


    [CategoryAttribute("Properties")]
    public byte DataLength
    {
        set
        {
            // The length is clamped to 1-16 bytes, so 0 becomes 1 and 20 becomes 16.
            if(value > 16) value = 16;
            else if(value < 1) value = 1;
            setDataLength(value);
        }
        get
        {
            // The frame is three bytes longer than its payload, so a 19-byte frame reports 16.
            return (byte)(m_frame.send.Length - 3);
        }
    }

    [CategoryAttribute("Properties")]
    public byte[] Data
    {
        set { setDataBuffer(value); }

        get { return getDataBuffer(m_frame.send); }
    }

    protected override int check_answer(byte[] answer)
    {
        return check_ack(answer);
    }
}

public class CFrameSetCustFactory2 : CFrameSetCustFactory1
{
    /// <summary>
    /// Passing true selects the block-2 constructor; the value itself is unused.
    /// </summary>
    public CFrameSetCustFactory2() : base(true) { }
}
