/*
 * Requests the output port number. check_answer accepts only an answer of the expected receive
 * length whose first byte is 116; it stores byte 1 as Port and returns -1 for anything else.
 */
using System.ComponentModel;

public class CFrameGetOutputPort : CCrcFrame
{
    protected int m_port;

    public CFrameGetOutputPort()
        : base("Get Output Port Number", 162, 0, 2)
    {
        Support[OS.LTE] = 8;
        Support[OS.WINDOWS] = 851968u;
        Support[OS.LINUX2] = 1;
        m_flag = 0x10000u;
    }

    [Category("Response")]
    public int Port { get { return m_port; } }

    protected override int check_answer(byte[] answer)
    {
        if(answer != null && answer.Length == m_frame.receive && answer[0] == 116)
        {
            // When an answer is rejected, Port keeps its previous value.
            m_port = answer[1];
            return 0;
        }
        return -1;
    }
}
