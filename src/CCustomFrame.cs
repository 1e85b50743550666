/// <summary>
/// Wraps a caller-supplied byte sequence as a filter frame by copying it into the send buffer, and
/// accepts any reply as success.
/// </summary>
public class CCustomFrame : CFilter
{
    public CCustomFrame(byte[] frame, int rcv, bool toggle, bool init, bool term, int sleep)
        : base("Custom User Frame", frame.Length, rcv)
    {
        for (int i = 0; i < frame.Length; ++i)
            m_frame.send[i] = frame[i];

        m_frame.toggle = toggle;
        m_frame.init = init;
        m_frame.term = term;
        m_frame.sleep = (uint)sleep;
    }

    public CCustomFrame(byte[] frame)
        : base("Custom User Frame", frame.Length, 0)
    {
        for (int i = 0; i < frame.Length; ++i)
            m_frame.send[i] = frame[i];

        m_frame.toggle = true;
    }

    protected override int check_answer(byte[] answer)
    {
        // Returning 0 makes onAnswer report success for every reply, including null or
        // wrong-length replies.
        return 0;
    }
}
