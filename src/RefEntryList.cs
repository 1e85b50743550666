/*
 * Wraps an array of DB_Ref_Entry with find, append and remove operations. Each change replaces the
 * held array with a new one of the new size. Entries are matched by reference, so an equal but
 * distinct object is not found.
 */
using System;

public class RefEntryList
{
    private DB_Ref_Entry[] m_data;

    public RefEntryList(DB_Ref_Entry[] data)
    {
        m_data = data;
    }


    public int Length
    {
        get
        {
            return m_data.Length;
        }
    }


    /// <summary>
    /// Returns the held array itself, so it reflects later changes only until the next PushBack or
    /// removal replaces it.
    /// </summary>
    public static implicit operator DB_Ref_Entry[](RefEntryList data)
    {
        return data.m_data;
    }


    /// <summary>
    /// Returns index on success, or -1 for an index out of range; the remaining entries keep their
    /// order.
    /// </summary>
    public int RemoveElementAt(int index)
    {
        if (index >= 0)
        {
            int j;
            int q = m_data.Length;
            if (index < q)
            {
                DB_Ref_Entry[] dbRefEntryArray = new DB_Ref_Entry[q - 1];
                int k = 0;
                j = 0;
                if (j < q)
                {
                    do
                    {
                        if (j != index)
                        {
                            dbRefEntryArray[k] = m_data[j];
                            k++;
                        }
                        j++;
                    }
                    while (j < m_data.Length);
                }
                m_data = dbRefEntryArray;
                return index;
            }
        }
        return -1;
    }


    /// <summary>
    /// An entry that is not found makes Find return -1, which RemoveElementAt passes back as -1.
    /// </summary>
    public int RemoveElement(DB_Ref_Entry obj)
    {
        return this.RemoveElementAt(Find(obj));
    }


    public int PushBack(DB_Ref_Entry obj)
    {
        int length = m_data.Length;
        // Array.Resize copies into a new array one element longer. The new entry goes at the old
        // length, which is returned.
        Array.Resize<DB_Ref_Entry>(ref m_data, length + 1);
        m_data[length] = obj;
        return length;
    }


    public int Find(DB_Ref_Entry obj)
    {
        int i;
        DB_Ref_Entry[] entryArray = m_data;
        if (entryArray != null)
        {
            int length = entryArray.Length;
            for (i = 0; i < length; i++)
            {
                if (Object.ReferenceEquals(entryArray[i], obj))
                {
                    return i;
                }
            }
        }
        return -1;
    }
}
