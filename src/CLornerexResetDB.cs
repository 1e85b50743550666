using System.ComponentModel;

/// <summary>
/// Restores the device's factory database: A3 len input_hi input_lo flags [extension] crc. The
/// input picks which factory database the device starts from.
/// </summary>
public class CLornerexResetDB : CCrcFrame
{
    public CLornerexResetDB()
        : this(1)
    {
    }

    protected CLornerexResetDB(int n)
        : base("Reset Database", 0xA3, 2 + n, 1)
    {
        Support[OS.LTE] = 8;
        Support[OS.WINDOWS] = 851968u;
        Support[OS.LINUX2] = 1;
        m_flag |= 0x10000u;
    }

    /// <summary>Matches the default frame only; other inputs are read as the extended frame.</summary>
    public static CLornerexResetDB fromArray(byte[] data)
    {
        CLornerexResetDB filter = new CLornerexResetDB();
        return filter.probe(data, filter.m_frame.send.Length, 1) ? filter : null;
    }

    [Category("Properties")]
    public FactoryResetInput Input
    {
        get
        {
            return (FactoryResetInput)(m_frame.send[2] << 8 | m_frame.send[3]);
        }
        set
        {
            m_frame.send[2] = (byte)((ushort)value >> 8);
            m_frame.send[3] = (byte)value;
            updateCrc();
        }
    }

    protected override int check_answer(byte[] answer)
    {
        return check_ack(answer);
    }
}
