/*
 * Builds a request for the measured power at one of four points in the signal path. Send byte 2
 * packs a two-bit point selector and a six-bit value. Type, UB and InputOutput all read and
 * rewrite that single byte through setDataBuffer. Setting Type also changes which of UB or
 * InputOutput the property grid shows, and it re-applies that value so it is clamped to the new
 * point's range. check_answer turns the reply into dBm.
 */
using System;
using System.ComponentModel;

public class CFrameGetChannelPower : CCrcFrame
{
    public enum PowerOption : byte
    {
        Channelizer_Input = 0,
        Channelizer_Output,
        ADC_Input,
        DAC_Output
    }


    protected double m_power;

    public CFrameGetChannelPower()
        : base("Get Channel Power", 147, 1, 5)
    {
        Support[OS.LINUX] = 0x2010119u;
        Support[OS.WINDOWS] = 1048576u;
        // UB is set here so the byte starts as selector 0 with value 1.
        UB = 1;
    }

    [MyCategory("Properties"), DescriptionAttribute("Typical value in the range: [1-32]"), DisplayName("UB"), Browsable(true)]
    public int UB
    {
        set {
            // The clamp depends on the current selector: 1-32 for the channelizer points, 0-15
            // otherwise. For example, 40 becomes 32 at Channelizer_Input but 15 at ADC_Input.
            switch (Type)
            {
                case PowerOption.Channelizer_Input:
                case PowerOption.Channelizer_Output:
                    value = value < 1 ? 1 : value > 32 ? 32 : value;
                    break;
                default:
                    value = value < 0 ? 0 : value > 15 ? 15 : value;
                    break;
            }
            byte[] raw = new byte[1];
            // The two high selector bits are kept and the value is added in the low six bits.
            raw[0] = (byte)((m_frame.send[2] & 0xc0) + value);
            setDataBuffer(raw);
        }
        // These are the same low six bits that InputOutput reads.
        get { return m_frame.send[2] & 0x3f; }
    }


    [MyCategory("Properties"), DescriptionAttribute("Typical value in the range: [0-15]"), DisplayName("Input/Output"), Browsable(false)]
    public int InputOutput
    {
        set
        {
            value = value < 0 ? 0 : value > 15 ? 15 : value;
            byte[] raw = new byte[1];
            raw[0] = (byte)((m_frame.send[2] & 0xc0) + value);
            setDataBuffer(raw);
        }
        get { return m_frame.send[2] & 0x3f; }
    }


    [MyCategory("Properties"), DescriptionAttribute("Place where to check power level"), DisplayName("\tType")]
    public PowerOption Type
    {
        set
        {
            // The selector goes in the top two bits and the current UB stays in the low six bits.
            // For example, DAC_Output (3) with UB 5 gives 0xC5.
            byte c = (byte)(UB + (((byte)value) << 6));
            byte[] raw = new byte[1];
            raw[0] = c;
            setDataBuffer(raw);
            // The Browsable attributes of both properties are fetched so the grid shows only the
            // one that applies to the chosen point.
            BrowsableAttribute badUB = TypeDescriptor.GetProperties(this)["UB"].Attributes[typeof(BrowsableAttribute)] as BrowsableAttribute;
            BrowsableAttribute badIO = TypeDescriptor.GetProperties(this)["InputOutput"].Attributes[typeof(BrowsableAttribute)] as BrowsableAttribute;
            if (badUB != null && badIO != null)
            {
                switch (value)
                {
                    case PowerOption.Channelizer_Input:
                        Module1.Edit_property(badUB, true);
                        Module1.Edit_property(badIO, false);
                        // The self-assignment re-runs the setter, which clamps the kept value to
                        // the range of the newly selected point.
                        UB = UB;
                        break;
                    case PowerOption.Channelizer_Output:
                        Module1.Edit_property(badUB, true);
                        Module1.Edit_property(badIO, false);
                        UB = UB;
                        break;
                    case PowerOption.ADC_Input:
                    case PowerOption.DAC_Output:
                        Module1.Edit_property(badUB, false);
                        Module1.Edit_property(badIO, true);
                        InputOutput = InputOutput;
                        break;
                }
            }
        }
        get
        {
            // Shifting right by six leaves only the selector bits.
            return (PowerOption)(m_frame.send[2] >> 6);
        }
    }


    [DescriptionAttribute("Value in dBm"), CategoryAttribute("Response")]
    public double Power { get { return m_power; } }

    protected override int check_answer(byte[] answer)
    {
        double power;
        int probe = base.check_answer(answer);
        if(probe != 0) power = 0.0;
        else power = (short)(answer[2] << 8 | answer[3]) / 10.0;
        m_power = power;
        return probe;
    }
}
