/*
 * Reads a local file as raw bytes through a BinaryReader over the base class's read-only stream; a
 * file that failed to open leaves the reader null.
 */
using System.IO;

public class CBinaryFile : CLocalFile
{
    private BinaryReader m_br;

    public CBinaryFile(string fileName)
        : base(fileName)
    {
        m_br = null;
        bool flag = false;
        try
        {
            if (m_fs != null)
            {
                m_br = new BinaryReader(m_fs);
                flag = true;
            }
            else
                flag = true;
        }
        finally
        {
            if (!flag)
                base.Dispose(true);
        }
    }  

    public byte[] read(int length)
    {
        // A zero Length, which also covers a stream that never opened, returns null before m_br is
        // touched.
        return this.Length != 0 ? this.m_br.ReadBytes(length) : null;
    }

    public override byte[] read()
    {
        return this.read(this.Length);
    }
}
