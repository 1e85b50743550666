/*
 * Defines two DiSEqC frames, built by the base with 0x38 and 0x39, that keep a port number from 0
 * to 15 in the low nibble of send byte 3. The high nibble of that byte stays 0xF.
 */
using System;
using System.ComponentModel;

public class CDiSEqCWriteComPortFrame : CDiSEqCFrame
{
    public CDiSEqCWriteComPortFrame()
        : base((byte)0x38, false)
    {
        m_frame.send[3] = 0xF0;
    }

    [Category("Properties"), Description("Value in range 0-15")]
    public Byte Port
    {
        get
        {
            return (Byte)(m_frame.send[3] & 0x0F);
        }
        set
        {
            // Clearing the low nibble before OR-ing stops bits of the previous port from
            // surviving, and values above 15 are masked, e.g. 0xF3 set to 18 becomes 0xF0 then
            // 0xF2.
            m_frame.send[3] &= 0xF0;
            m_frame.send[3] |= (Byte)(value & 0x0F);
        }
    }
}

public class CDiSEqCWriteUncomPortFrame : CDiSEqCFrame
{
    public CDiSEqCWriteUncomPortFrame()
        : base((byte)0x39, false)
    {
        m_frame.send[3] = 0xF0;
    }

    [Category("Properties"), Description("Value in range 0-15")]
    public Byte Port
    {
        get
        {
            return (Byte)(m_frame.send[3] & 0x0F);
        }
        set
        {
            m_frame.send[3] &= 0xF0;
            m_frame.send[3] |= (Byte)(value & 0x0F);
        }
    }
}
