/*
 * Builds the NVRAM confirm frame, which carries a 24-bit length in send bytes 2-4 and sets the
 * term flag. check_answer returns 0 at once when flag bit 256 is set. Otherwise it requires the
 * inherited check to pass and answer byte 1 to be 0x01, and it returns -5 for any other status.
 */
using System.ComponentModel;

internal class CNvramConfirm : CNvramFilter
{
    public static int LENGTH_MAX = 0xffffff;
    public static int LENGTH_MIN = 0;

    public static CNvramConfirm fromArray(byte[] data)
    {
        CNvramConfirm filter = new CNvramConfirm(0);
        return (filter.probe(data, 2, 0)) ? filter : (CNvramConfirm) null;
    }

    public CNvramConfirm(int length)
        : base("Confirm", 127, 32, 5, 2)
    {
        Support[OS.LTE] = 9;
        Support[OS.WINDOWS] = 655360;
        Support[OS.LINUX2] = 1;
        m_flag |= 8u;
        m_frame.term = true;
        Length = length;
    }

    [CategoryAttribute("Properties")]
    public int Length
    {
        set
        {
            // The value is clamped to 0..0xFFFFFF so it fits three bytes; for example, 70000 is
            // stored as 0x01 0x11 0x70.
            if(value < LENGTH_MIN) value = LENGTH_MIN; else if(value > LENGTH_MAX) value = LENGTH_MAX;
            m_frame.send[2] = (byte) (value >> 16);
            m_frame.send[3] = (byte) (value >> 8);
            m_frame.send[4] = (byte) (value);
        }
        get
        {
            byte[] src = m_frame.send;
            return (src[2] << 16) + (src[3] << 8) + src[4];
        }
    }

    protected override int check_answer(byte[] answer)
    {
        if ((m_flag & 256u) != 0) return 0;
        int probe = base.check_answer(answer);
        if(probe == 0) probe = answer[1] == 0x01 ? 0 : -5;
        return probe;
    }


}
