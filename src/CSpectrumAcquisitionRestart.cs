/*
 * Asks the device to capture the spectrum again. Send byte 2 holds 0xA0 in its high bits and a
 * three-bit compression level, which starts at 7.
 */
using System.ComponentModel;
using System.Drawing.Design;

public class CSpectrumAcquisitionRestart : CNvramFilter
{
    protected byte[] m_data;

    public CSpectrumAcquisitionRestart()
        : base("Spectrum Capture Again", 127, 7, 3, 32)
    {
        m_frame.init = true;
        m_frame.sleep = 4;
        m_frame.send[2] = 0xa7;
    }

    [Category("Properties")]
    public byte Compression { get { return (byte) (m_frame.send[2] & 0x07); } set { m_frame.send[2] = (byte) (0xa0u | (value & 7u)); } }

    [Browsable(false)]
    public byte[] Data { get { return m_data; } }

    protected override int check_answer(byte[] answer)
    {
        m_data = null;
        if(answer == null) return -1;
        int n = answer.Length;
        if(n < 1) return -1;
        // A lone 0xAE byte counts as success with no data and leaves the timeout unchanged.
        if (answer[0] == 0xae && n == 1) return 0;
        // Any other non-empty answer is kept whole, and the frame timeout is set to 0.
        m_data = CByteArray.Sub(answer, 0, n);
        m_frame.timeout = 0;
        return 0;
    }
}
