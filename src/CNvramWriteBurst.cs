/*
 * Wraps a raw 16- or 32-byte NVRAM burst. fromArray accepts only those lengths when probe matches.
 * getWriteData appends the whole send buffer to the list without skipping any header bytes. The
 * constructor is protected, so outside code gets instances through fromArray.
 */
using System.Collections.Generic;

internal class CNvramWriteBurst : CNvramFilter
{
    public static CNvramWriteBurst fromArray(byte[] data)
    {
        if(data != null)
        {
            int l = data.Length;
            if (l == 32 || l == 16)
            {
                CNvramWriteBurst filter = new CNvramWriteBurst();
                return (filter.probe(data, 0, 8)) ? filter : (CNvramWriteBurst)null;
            }
        }
        return null;
    }

    public byte[] Data { get { return m_frame.send; } }

    public override bool getWriteData(List<byte> data) { data.AddRange(m_frame.send); return true; }

    protected CNvramWriteBurst()
        : base("Write Burst", 0, 0, 32, 0)
    {
    }
}
