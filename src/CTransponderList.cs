using System;

/// <summary>
/// Growable array of transponders. Every change builds a new array, so an array taken earlier
/// through the implicit conversion keeps the old contents.
/// </summary>
public class CTransponderList
{
    private DB_Ref_Transponder[] m_data;

    public CTransponderList(DB_Ref_Transponder[] data)
    {
        m_data = data;
    }
    public int Length { get { return m_data.Length; } }

    public static implicit operator DB_Ref_Transponder[](CTransponderList data)
    {
        return data.m_data;
    }

    /// <summary>
    /// Returns the removed index, or -1 when the index is out of range. A -1 from Find therefore
    /// passes through and removes nothing.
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
                int num2 = 0;
                if (0 < length)
                {
                    do
                    {
                        if (num2 != index)
                        {
                            array[i] = m_data[num2];
                            i++;
                        }
                        num2++;
                    }
                    while (num2 < m_data.Length);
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
        return RemoveElementAt(index);
    }

    public int PushBack(DB_Ref_Transponder obj)
    {
        int length = m_data.Length;
        Array.Resize(ref m_data, length + 1);
        m_data[length] = obj;
        return length;
    }

    /// <summary>
    /// A negative index is rejected with -1. An index at or past the end appends, and the result is
    /// then the old length rather than the requested index.
    /// </summary>
    public int InsertElementAt(int index, DB_Ref_Transponder obj)
    {
        if (index < 0)
        {
            return -1;
        }
        int length = m_data.Length;
        if (index >= length)
        {
            return PushBack(obj);
        }
        DB_Ref_Transponder[] array = new DB_Ref_Transponder[length + 1];
        int num2 = 0;
        int i = 0;
        if (0 < array.Length)
        {
            do
            {
                DB_Ref_Transponder transponder;
                // The source index advances only when a slot is copied, so every element after the
                // insert point shifts up by one.
                if (i != index)
                {
                    transponder = m_data[num2];
                    num2++;
                }
                else
                {
                    transponder = obj;
                }
                array[i] = transponder;
                i++;
            }
            while (i < array.Length);
        }
        m_data = array;
        return index;
    }

    /// <summary>
    /// Matches by reference, not by Equals, and returns the first hit.
    /// </summary>
    public int Find(DB_Ref_Transponder obj)
    {
        DB_Ref_Transponder[] transponderArray = m_data;
        if (transponderArray != null)
        {
            int length = transponderArray.Length;
            for (int i = 0; i < length; i++)
            {
                if ((object)transponderArray[i] == (object)obj)
                {
                    return i;
                }
            }
        }
        return -1;
    }
}
