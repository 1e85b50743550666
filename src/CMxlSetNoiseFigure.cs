/*
 * Sets a noise-figure test mode with a 16-bit frequency in send bytes 2-3 and a three-bit port in
 * byte 4. Mode decides the frame length. Signal uses three data bytes, while the two DAC modes
 * grow the frame to four data bytes and put 1 or 2 in byte 5. The reply is checked as an
 * acknowledgement.
 */
using System.ComponentModel;

public class CMxlSetNoiseFigure : CCrcFrame
{
    public enum enMode : byte
    {
        Signal,
        DAC_CFG_GAIN,
        DAC_0DB_GAIN
    }

    public CMxlSetNoiseFigure()
        : base("Set Noise Figure Test Mode", 146, 3, 1)
    {
        Support[OS.LINUX] = 0x2010119u;
        m_flag = 0x20000u;
        Frequency = 0;
        Port = 0;
    }

    [DescriptionAttribute("Value stored on 16 bits"), CategoryAttribute("Properties")]
    public int Frequency
    {
        set
        {
            // Only the upper bound is clamped; a negative value is cut by the byte casts, so -1
            // becomes 0xFF 0xFF.
            if (value > 0xffff) value = 0xffff;
            byte[] raw = new byte[2];
            raw[0] = (byte)(value >> 8);
            raw[1] = (byte)(value);
            setDataBuffer(raw);
        }
        // For example, bytes 0x12 0x34 read back as 4660.
        get { byte[] src = m_frame.send; return (src[2] << 8) + src[3]; }
    }

    [DescriptionAttribute("Value stored on 3 bits"), CategoryAttribute("Properties")]
    public byte Port
    {
        set
        {
            // Only bits 0-2 are kept and the rest of byte 4 is cleared, so 9 is stored as 1.
            m_frame.send[4] = (byte)(value & 7u);
            updateCrc();
        }
        get
        {
            return (byte)(m_frame.send[4] & 7u);
        }
    }


    [CategoryAttribute("Options"), DescriptionAttribute("Signal or DAC image")]
    public enMode Mode
    {
        set
        {
            if (value == enMode.Signal)
            {
                // The getter treats a seven-byte frame as carrying the mode at index 5, so Signal
                // shrinks the frame back when that length is seen.
                if (m_frame.send.Length == 7) setDataLength(3);
            }
            else
            {
                // The frame is grown before index 5 is written.
                if (m_frame.send.Length < 7) setDataLength(4);
                if(value == enMode.DAC_CFG_GAIN) m_frame.send[5] = 1;
                else if(value == enMode.DAC_0DB_GAIN) m_frame.send[5] = 2;
            }
            updateCrc();
        }
        get
        {
            byte[] src = m_frame.send;
            if (src.Length == 7)
            {
                byte value = src[5];
                if (value == 1) return enMode.DAC_CFG_GAIN;
                if (value == 2) return enMode.DAC_0DB_GAIN;
            }
            // Any other length, or any other byte 5 value, reads as Signal.
            return enMode.Signal;
        }
    }

    protected override int check_answer(byte[] answer)
    {
        return check_ack(answer);
    }
}
