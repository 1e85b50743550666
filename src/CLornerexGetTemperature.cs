/*
 * Requests a temperature using its own answer format instead of the inherited check. A reply of
 * the expected receive length whose first byte is 116 carries the reading in byte 1. fromArray
 * returns a frame only when probe accepts the given bytes.
 */
using System.ComponentModel;

public class CLornerexGetTemperature : CCrcFrame
{
    public static int INVALID_TEMPERATURE = 256;
    protected int m_temperature;

    public CLornerexGetTemperature()
        : base("Get Temperature INV", 161, 0, 2)
    {
        Support[OS.LTE] = 8;
        Support[OS.WINDOWS] = 851968u;
        Support[OS.LINUX2] = 1;
        m_flag = 0x10000u;
    }

    public static CLornerexGetTemperature fromArray(byte[] data)
    {
        CLornerexGetTemperature filter = new CLornerexGetTemperature();
        return filter.probe(data, 2, 3) ? filter : (CLornerexGetTemperature)null;
    }

    [Category("Response")]
    public int Temperature { get { return m_temperature; } }

    protected override int check_answer(byte[] answer)
    {
        // The invalid marker is set first so any rejected answer, null included, leaves 256 rather
        // than an old reading.
        m_temperature = INVALID_TEMPERATURE;
        if(answer != null && answer.Length == m_frame.receive && answer[0] == 116)
        {
            m_temperature = answer[1];
            return 0;
        }
        return -1;
    }
}
