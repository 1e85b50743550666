/*
 * Rebuilds an NVRAM write frame from raw bytes and exposes its payload, which is everything after
 * the first two send bytes. getWriteData appends that payload to a collecting list.
 */
using System.Collections.Generic;

internal partial class CNvramWrite : CNvramFilter
{
    public static CNvramWrite fromArray(byte[] data)
    {
        CNvramWrite filter = new CNvramWrite(data, 2, data.Length);
        return (filter.probe(data, 2, 1)) ? filter : (CNvramWrite)null;
    }

    public int Length { get { return m_frame.send.Length - 2; } }

    public byte[] Data
    {
        get
        {
            byte[] src = m_frame.send;
            int len = src.Length - 2;
            byte[] tmp = new byte[len];
            // Adding onto a fresh zeroed array acts as a plain copy: send byte idx+2 lands at idx.
            for (int idx = 0; idx < len; ++idx) tmp[idx] += src[idx + 2];
            return tmp;
        }
    }


    public override bool getWriteData(List<byte> data) { data.AddRange(Data); return true; }
}
