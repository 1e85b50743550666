using System;

/// <summary>
/// Wraps a DB_Ref_Transponder array and replaces it with a new array on every insert, removal or
/// push, matching entries by reference; methods return -1 when nothing is done.
/// </summary>
public class CTransponderList
{
    private DB_Ref_Transponder[] m_data;

    public CTransponderList(DB_Ref_Transponder[] data)
    {
        // Keeps the caller's array as given; later edits build new arrays and leave it unchanged.
        m_data = data;
    }
    public int Length { get { return m_data.Length; } }

    public static implicit operator DB_Ref_Transponder[](CTransponderList data)
    {
        return data.m_data;
    }

    /// <summary>
    /// Copies every item except the one at index into an array one shorter and returns index, or -1
    /// when index is out of range.
    /// </summary>
    public int RemoveElementAt(int index)
    {
        if (index >= 0)
        {
            int length = m_data.Length;
            if (index < length)
            {
                DB_Ref_Transponder[] array = new DB_Ref_Transponder[length - 1];
                int i = 0;
                for (int source = 0; source < length; source++)
                {
                    if (source != index)
                    {
                        array[i] = m_data[source];
                        i++;
                    }
                }
                m_data = array;
                return index;
            }
        }
        return -1;
    }

    public int RemoveElement(DB_Ref_Transponder obj)
    {
        int index = Find(obj);
        // Find gives -1 for an absent object, which RemoveElementAt rejects, so the result is -1.
        return RemoveElementAt(index);
    }

    public int PushBack(DB_Ref_Transponder obj)
    {
        int length = m_data.Length;
        Array.Resize(ref m_data, length + 1);
        m_data[length] = obj;
        return length;
    }

    public int InsertElementAt(int index, DB_Ref_Transponder obj)
    {
        if (index < 0)
        {
            return -1;
        }
        int length = m_data.Length;
        // Any index at or past the end appends and returns the old length, not the requested
        // index, e.g. index 9 on a 3-item list returns 3.
        if (index >= length)
        {
            return PushBack(obj);
        }
        DB_Ref_Transponder[] array = new DB_Ref_Transponder[length + 1];
        int source = 0;
        // Puts obj at index and shifts later items up one, because source lags i by one after that
        // slot.
        for (int i = 0; i < array.Length; i++)
        {
            if (i != index)
            {
                array[i] = m_data[source];
                source++;
            }
            else
            {
                array[i] = obj;
            }
        }
        m_data = array;
        return index;
    }

    public int Find(DB_Ref_Transponder obj)
    {
        if (m_data != null)
        {
            for (int i = 0; i < m_data.Length; i++)
            {
                if ((object)m_data[i] == obj)
                {
                    return i;
                }
            }
        }
        return -1;
    }
}
