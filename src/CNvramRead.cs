/*
 * Requests a block of NVRAM data with the count held in send byte 2. check_answer keeps every
 * answer byte after a leading 0x74 as Data, which Hex shows as text. fromArray accepts only
 * three-byte arrays that probe matches, and retry is turned off for this frame.
 */
using System.ComponentModel;

internal class CNvramRead : CNvramFilter
{
    protected byte[] m_data;

    public CNvramRead()
        : base("Read", 127, 0x11, 3, 32)
    {
        Support[OS.LTE] = 7;
        Support[OS.WINDOWS] = 655360;
        Support[OS.LINUX2] = 1;
        m_flag |= 2u;
        // Count starts from the frame's receive size, passed through the setter's cap.
        Count = m_frame.receive;
        m_frame.retry = false;
    }

    public static CNvramRead fromArray(byte[] data)
    {
        if(data != null && data.Length == 3)
        {
            CNvramRead filter = new CNvramRead();
            return (filter.probe(data, 2, 1)) ? filter : (CNvramRead) null;
        }
        return null;
    }

    [CategoryAttribute("Properties")]
    public int Count
    {
        get { return m_frame.send[2]; }
        set
        {
            // Values above 31 become 31, so the count plus one stays within 32; for example, 40 is
            // stored as 31.
            if (value + 1 > 32) value = 31;
            m_frame.send[2] = (byte)value;
        }
    }

    [Browsable(false)]
    public byte[] Data { get { return m_data; } }

    [CategoryAttribute("Response"), DisplayNameAttribute("Data")]
    public string Hex { get { byte[] data = m_data; return data == null ? "" : CStringConverter.ToHex(data, data.Length); } }

    const int ANSWER_NVRAM_DATA = 0x74;

    protected override int check_answer(byte[] answer)
    {
        // Data is cleared first so a rejected answer leaves it null and Hex empty.
        m_data = null;
        if (answer == null) return - 1;
        int l = answer.Length;
        if (l < 1) return -1;
        if (answer[0] != ANSWER_NVRAM_DATA) return -1;
        // The 0x74 marker is dropped and the remaining bytes are kept.
        m_data = CByteArray.Sub(answer, 1, l - 1);
        return 0;
    }
}
