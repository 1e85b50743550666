using System;

internal partial class CNvramWrite
{
    public const byte SUB = 0x10;

    /// <summary>Write frame 7F 10 carrying at most max bytes of data from offset.</summary>
    public CNvramWrite(byte[] data, int offset, int max)
        : base("Write", 0x7F, SUB, 2 + Math.Max(0, Math.Min(max, data.Length - offset)), 0)
    {
        m_flag |= 4u;
        Array.Copy(data, offset, m_frame.send, 2, m_frame.send.Length - 2);
    }
}
