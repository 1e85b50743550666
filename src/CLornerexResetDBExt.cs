/*
 * Extends the reset frame with bit fields in send bytes 4 and 5 and can rebuild it from raw bytes.
 * fromArray accepts two shapes. A seven-byte array starting with 163 goes through probe. A
 * six-byte array starting 163, 6 that passes check has bytes 2-4 copied in and its CRC recomputed.
 * Each setter calls updateCrc after changing a byte.
 */
using System.ComponentModel;

public class CLornerexResetDBExt : CLornerexResetDB
{
    public CLornerexResetDBExt()
        : base(2)
    {
        m_name += " Ext";
    }

    public static CLornerexResetDBExt fromArray(byte[] data)
    {
        int l = data.Length;
        if(l == 7)
        {
            if(data[0] != 163) return null;
            CLornerexResetDBExt filter = new CLornerexResetDBExt();
            return filter.probe(data, 2, 3) ? filter : (CLornerexResetDBExt)null;
        }
        else if(l == 6 && data[0] == 163 && data[1] == 6 && check(data))
        {
            CLornerexResetDBExt filter = new CLornerexResetDBExt();
            // Only bytes 2 to 4 come from the input; byte 5 keeps what the new frame already
            // holds.
            for (int n = 2; n < 5; ++n) filter.m_frame.send[n] = data[n];
            filter.updateCrc();
            return filter;
        }
        return null;
    }

    [Category("Extra properties")]
    public bool Clone
    {
        set
        {
            m_frame.send[4] &= 0x7f;
            // Bit 7 is inverted: Clone true clears it and false sets it.
            m_frame.send[4] |= (byte)((value) ? 0 : 128);
            updateCrc();
        }
        get
        {
            // The XOR flips bit 7 back, so a cleared bit reads as true.
            return (byte)((m_frame.send[4] ^ 0x80) >> 7) != 0;
        }
    }

    [Category("Extra properties")]
    public byte Instance
    {
        set
        {
            // The low nibble is cleared before the new instance is written, so values above 15
            // keep only their low four bits; for example, 0x13 stores 3.
            m_frame.send[4] &= 0xf0;
            m_frame.send[4] |= (byte)(value & 0xfu);
            updateCrc();
        }
        get
        {
            return (byte)(m_frame.send[4] & 0xfu);
        }
    }

    [Category("Extra properties")]
    public byte OEM
    {
        set
        {
            m_frame.send[5] = value;
            updateCrc();
        }
        get
        {
            return m_frame.send[5];
        }
    }


}
