/*
 * Requests a temperature reading. When the inherited check returns 0, answer byte 2 is stored;
 * otherwise Temperature is set to INVALID_TEMPERATURE.
 */
using System.ComponentModel;

public class CFrameGetTemperature : CCrcFrame
{
    /// <summary>
    /// A single answer byte only reaches 255, so 256 never collides with a real reading.
    /// </summary>
    public static int INVALID_TEMPERATURE = 256;
    protected int m_temperature;

    public CFrameGetTemperature()
        : base("Get Temperature", 145, 4)
    {
        Support[OS.LINUX] = 0x2010119u;
        Support[OS.LTE] = 11;
        Support[OS.WINDOWS] = 0x100000;
        Support[OS.LINUX2] = 1;
        m_flag = 0x10000u;
    }

    [Category("Response")]
    public int Temperature { get { return m_temperature; } }

    protected override int check_answer(byte[] answer)
    {
        int temp;
        int probe = base.check_answer(answer);
        if(probe != 0) temp = INVALID_TEMPERATURE;
        else temp = answer[2];
        m_temperature = temp;
        return probe;
    }
}
