/*
 * Implements a call to another script file. The callee gets a fresh variable scope holding its
 * arguments, and only $return is copied back to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;

public class CNodeScript : CNode
{
    private String m_filename;


    private CNodeScript(Global global, String filename, String[] param)
        : base(global, param)
    {
        m_filename = filename;
    }


    public CNodeScript(Global global)
        : base(global, null)
    {
        m_filename = null;
    }


    public override CNode parse(String[] param)
    {
        StreamReader    file = null;
        CNode           node;

        if (param.Length < 2)
        {
            return null;
        }

        // The name is resolved against the global Path and opened once to check that it can be
        // read. On failure the exception is printed and null returned. This also overwrites
        // m_filename on the instance that parse is called on.
        m_filename = m_global.Path + param[1];
        try
        {
            file = new StreamReader(m_filename);
        }
        catch (Exception e)
        {
            Console.WriteLine("Exception: ({0})", e);
            node = null;
            return node;
        }

        file.Close();
        return new CNodeScript(m_global, m_filename, param);

    }


    public override void run()
    {
        int             i;
        Dictionary<string, int> oldDict;
        Dictionary<string, int> newDict;

        oldDict = m_global.Dict;
        // The callee gets a new dictionary, so its variables and its $errno never reach the
        // caller.
        newDict = new Dictionary<string, int>();
        m_global.Dict = newDict;
        m_global.Dict["$errno"] = 0;
        // Arguments follow the file name and are evaluated in the caller's dictionary. For
        // example, 'script a.txt 4 x' gives $argc 2, $argv0 4, and $argv1 the caller's value of x.
        m_global.Dict["$argc"] = m_params.Length - 2;
        i = 2;
        if (i < m_params.Length)
        {
            do
            {
                String str = "$argv" + (i - 2).ToString();
                m_global.Dict[str] = this[i].value(oldDict);
                i++;
            }
            while (i < m_params.Length);
        }

        m_global.File = m_filename;
        CScript script = new CScript(m_global, m_filename);
        // m_global.Dict is read again here, so the dictionary current after CScript is the one
        // used. Its $return, if any, is copied to the caller before the old dictionary is
        // restored.
        newDict = m_global.Dict;
        if (m_global.Dict.ContainsKey("$return"))
        {
            oldDict["$return"] = newDict["$return"];
        }
        m_global.Dict = oldDict;
    }
}
