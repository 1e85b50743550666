/*
 * Opens a file read-only with shared read access and keeps the FileStream that derived readers
 * wrap. A failed open is written to the console and leaves m_fs null, which every member here
 * treats as an empty file: zero Length and Position, and null reads.
 */
using System;
using System.IO;

public class CLocalFile : IFile, IDisposable
{
    protected FileStream m_fs;

    public CLocalFile(string fileName)
    {
        m_fs = null;
        if (fileName != null)
            try
            {
                m_fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: ({0})", ex);
            }
    }

    private void DtorNonVirt()
    {
        close();
    }

    public virtual int Length
    {
        get
        {
            // The stream's long length is narrowed to int.
            return m_fs != null ? (int)m_fs.Length : 0;
        }
    }

    public virtual int Position
    {
        get
        {
            return m_fs != null ? (int)m_fs.Position : 0;
        }
    }

    public virtual byte[] read()
    {
        return null;
    }

    public virtual byte[] readLine()
    {
        return null;
    }

    /// <summary>
    /// Nulling the field makes repeated close and Dispose calls do nothing.
    /// </summary>
    public virtual void close()
    {
        if (m_fs != null)
        {
            m_fs.Close();
            m_fs = null;
        }
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
            DtorNonVirt();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
