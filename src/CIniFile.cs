/*
 * Parses an INI-style text file, all at construction, into a map from section header to key/value
 * pairs, and serves one section at a time through the indexer. Each line is split by
 * CStringConverter.splitAssign and its parts trimmed. A lone bracketed token opens a section, a
 * two-part line adds a key to the current section, and other lines are ignored. A null split ends
 * parsing.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

public class CIniFile : CTxtFile
{
    private Dictionary<string, Dictionary<string, string>> m_section;
    
    /// <summary>
    /// The key keeps its brackets, as in this["[main]"]. A missing section gives null instead of
    /// throwing. IndexerName names the indexer Section for other .NET languages.
    /// </summary>
    [IndexerName("Section")]
    public Dictionary<string, string> this[string section]
    {
        get
        {
            return this.m_section.ContainsKey(section) ? this.m_section[section] : null;
        }
    }

    public CIniFile(string fileName) : base(fileName)
    {
        bool loaded = false;
        try
        {
            this.m_section = new Dictionary<string, Dictionary<string, string>>();
            FileStream fs = m_fs;
            if (fs != null)
                m_sr = new StreamReader(fs);
            string section = null;
            if (this.m_sr == null || this.m_sr.EndOfStream)
            {
                loaded = true;
            }
            else
            {
                do
                {
                    string[] strArray = CStringConverter.splitAssign(this.m_sr.ReadLine());
                    if (strArray == null)
                    {
                        loaded = true;
                        break;
                    }
                    else
                    {
                        for (int index = 0; index < strArray.Length; ++index)
                        {
                            strArray[index] = strArray[index].Trim();
                        }
                        if (strArray.Length == 1 && strArray[0][0] == '[' && strArray[0][strArray[0].Length - 1] == ']')
                        {
                            // Repeating a header starts a new, empty dictionary and drops the keys
                            // read under the earlier one.
                            section = strArray[0];
                            this.m_section[section] = new Dictionary<string, string>();
                        }
                        if (strArray.Length == 2)
                        {
                            // Pairs before any header go into a section named "[]". A later
                            // duplicate key overwrites the earlier value.
                            if (section == null)
                            {
                                section = "[]";
                                this.m_section[section] = new Dictionary<string, string>();
                            }
                            this.m_section[section][strArray[0]] = strArray[1];
                        }
                    }
                }
                while (!this.m_sr.EndOfStream);
                loaded = true;
            }
        }
        finally
        {
            if (!loaded)
                base.Dispose(true);
        }
    }
}
