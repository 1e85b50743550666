/*
 * Adds a StreamReader over the base stream for line-based text readers. Disposal closes the reader
 * before the base closes the stream.
 */
using System.IO;
using System.Runtime.ExceptionServices;

public class CTxtFile : CLocalFile
{
    protected StreamReader m_sr;

    public CTxtFile(string fileName)
        : base(fileName)
    {
        this.m_sr = null;
        bool flag = false;
        try
        {
            if (this.m_fs == null)
            {
                flag = true;
            }
            else
            {
                this.m_sr = new StreamReader(this.m_fs);
                flag = true;
            }
        }
        finally
        {
            if (!flag)
                base.Dispose(true);
        }
    }

    /// <summary>
    /// This method is private and so is separate from the base method of the same name; each
    /// Dispose level calls its own.
    /// </summary>
    private void DtorNonVirt()
    {
        if (this.m_sr == null)
            return;
        this.m_sr.Close();
        this.m_sr = null;
    }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            try
            {
                this.DtorNonVirt();
            }
            finally
            {
                base.Dispose(true);
            }
        }
        else
            base.Dispose(false);
    }
}
