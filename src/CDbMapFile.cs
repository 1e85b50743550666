/*
 * Loads a text file into a map from 16-bit keys to description strings, then answers lookups by
 * key. The constructor reads every line through the base reader, splits it with
 * CStringConverter.splitAssign, builds the key from two comma-separated decimal bytes, strips
 * quotes from the value and closes the reader once done. getDescForDbCrc then only consults the
 * finished map.
 */
using System;
using System.Collections.Generic;

public class CDbMapFile : CTxtFile
{
    protected Dictionary<uint, string> m_map;

    public CDbMapFile(string fileName) : base(fileName)
    {
        bool done = false;
        try
        {
            // A missing file gives an empty map.
            m_map = new Dictionary<uint, string>();
            if (m_sr == null)
            {
                done = true;
            }
            else
            {
                // The do-while reads before testing, so an empty stream is checked first.
                if (!m_sr.EndOfStream)
                {
                    do
                    {
                        string[] strArray = CStringConverter.splitAssign(m_sr.ReadLine());
                        // A null split ends the load early and keeps the entries read so far.
                        if (strArray == null)
                            break;
                        else
                        {
                            for (int index = 0; index < strArray.Length; ++index)
                            {
                                strArray[index] = strArray[index].Trim();
                            }
                            if (strArray.Length == 2)
                            {
                                string[] source = strArray[0].Split(',');
                                uint key = 0U;
                                // The two numbers are the bytes of the 16-bit key.
                                byte result1;
                                byte result2;
                                // A key that is not two valid byte numbers falls back to 0. For
                                // example, "1,2" gives 1 << 8 | 2 = 258, but "1,x" gives 0. A
                                // later line with the same key overwrites the earlier entry.
                                if (source.Length == 2 && byte.TryParse(source[0], out result1) && byte.TryParse(source[1], out result2))
                                    key = (uint)result1 << 8 | result2;
                                m_map[key] = strArray[1].Trim('"');
                            }
                        }
                    }
                    while (!m_sr.EndOfStream);
                }
                m_sr.Close();
                done = true;
            }
        }
        finally
        {
            if (!done)
                base.Dispose(true);
        }
    }

    public bool getDescForDbCrc(uint crc, ref string desc)
    {
        // On a miss, TryGetValue sets desc to null and returns false.
        return m_map.TryGetValue(crc, out desc);
    }
}
