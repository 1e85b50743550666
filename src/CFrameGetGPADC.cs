/*
 * Requests a general-purpose ADC reading. When the inherited check returns 0, answer bytes 2 and 3
 * are stored as an unsigned big-endian value in millivolts; otherwise GPADC becomes 0.
 */
using System.ComponentModel;

public class CFrameGetGPADC : CCrcFrame
{
    protected int m_gpadc;

    public CFrameGetGPADC()
        : base("Get GPADC Value", 148, 5)
    {
        Support[OS.LINUX] = 0x2010119u;
        Support[OS.WINDOWS] = 1048576u;
        Support[OS.LINUX2] = 1u;
    }

    [CategoryAttribute("Response"), DescriptionAttribute("Value in mV")]
    public int GPADC { get { return m_gpadc; } }

    protected override int check_answer(byte[] answer)
    {
        int value;
        int probe = base.check_answer(answer);
        if (probe != 0) value = 0;
        else value = (answer[2] << 8) | answer[3];
        m_gpadc = value;
        return probe;
    }
}
