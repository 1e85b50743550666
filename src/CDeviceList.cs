using System;

/// <summary>
/// Growable CDevice array that resizes on each push and finds entries by reference identity.
/// </summary>
public class CDeviceList
{
    private CDevice[] m_data;

    public CDeviceList(int size)
    {
        m_data = new CDevice[size];
    }
    public int Length { get { return m_data.Length; } }

    /// <summary>
    /// Hands out the live internal array, but a later push resizes into a new array, so an array
    /// taken earlier no longer shows what was pushed.
    /// </summary>
    public static implicit operator CDevice[](CDeviceList data)
    {
        return data.m_data;
    }

    /// <summary>
    /// Returns the index of obj's first element, e.g. pushing three items onto two returns 2 and
    /// leaves the length at 5.
    /// </summary>
    public int PushBack(CDevice[] obj)
    {
        int length = m_data.Length;
        Array.Resize(ref m_data, obj.Length + length);
        for (int i = 0; i < obj.Length; i++)
        {
            m_data[i + length] = obj[i];
        }
        return length;
    }

    public int PushBack(CDevice obj)
    {
        int length = m_data.Length;
        Array.Resize(ref m_data, length + 1);
        m_data[length] = obj;
        return length;
    }

    public int Find(CDevice obj)
    {
        if (m_data != null)
        {
            for (int i = 0; i < m_data.Length; i++)
            {
                // The object cast forces a reference comparison and ignores any == overload on
                // CDevice.
                if ((object)m_data[i] == obj)
                {
                    return i;
                }
            }
        }
        return -1;
    }
}
