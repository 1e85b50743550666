using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Reads a script file, one command a line (tokens separated by spaces, ';' starts a comment),
/// and runs it. A line starting with a $variable assigns it; "if", "while" and "repeat" open a
/// block that a line "end" closes. When a line is not a valid command nothing runs and the error
/// gives its line. Constructing the script runs it.
/// </summary>
public class CScript
{
    public const int E_FAIL = -2147467259;

    private Global m_global;
    private Dictionary<String, CNode> m_prototypes;

    /// <summary>Top-level script: a new scope on the programmer and catalogue.</summary>
    public CScript(String filename, CPic pic, CVersion version)
    {
        m_global = new Global();
        m_global.Pic = pic;
        m_global.Version = version;
        m_global.Dict = new Dictionary<String, int>();
        m_global.Dict["$errno"] = 0;
        m_global.File = filename;
        string folder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(filename));
        m_global.Path = folder + System.IO.Path.DirectorySeparatorChar;
        execute(filename);
    }

    /// <summary>Script called by another one, in the scope the caller prepared.</summary>
    public CScript(Global global, String filename)
    {
        m_global = global;
        execute(filename);
    }

    private void prototypes()
    {
        Global g = m_global;
        m_prototypes = new Dictionary<String, CNode>
        {
            { "test", new CNodeTest(g) }, { "if", new CNodeIf(g) }, { "while", new CNodeWhile(g) },
            { "repeat", new CNodeRepeat(g) }, { "sleep", new CNodeSleep(g, 1000) }, { "msleep", new CNodeSleep(g, 1) },
            { "log", new CNodeLog(g) }, { "dump", new CNodeDump(g) }, { "random", new CNodeRandom(g) },
            { "db", new CNodeDB(g) }, { "diseqc", new CNodeDiseqc(g) }, { "frame", new CNodeFrame(g) },
            { "script", new CNodeScript(g) }, { "pic", new CNodePic(g) }, { "$", new CNodeVar(g) }
        };
    }

    private void error(String text)
    {
        m_global.Dict["$errno"] = E_FAIL;
        if (m_global.Pic != null)
            m_global.Pic.log(text);
        else
            Console.WriteLine(text);
    }

    private void execute(String filename)
    {
        prototypes();
        String[] lines;
        try
        {
            lines = File.ReadAllLines(filename);
        }
        catch (Exception e)
        {
            error("[ERROR] " + e.Message);
            return;
        }

        // The list being filled is the top of the stack; a block's body list is pushed after it.
        CNode head = new CNodeEmpty(m_global);
        var tails = new Stack<CNode>();
        var opened = new Stack<int>();
        tails.Push(head);
        for (int n = 0; n < lines.Length; n++)
        {
            String[] tokens = CStringConverter.splitSpace(lines[n]);
            if (tokens.Length == 0)
                continue;
            if (tokens[0] == "end" && tokens.Length == 1 && opened.Count > 0)
            {
                tails.Pop();
                opened.Pop();
                continue;
            }
            CNode prototype;
            String keyword = tokens[0].StartsWith("$") ? "$" : tokens[0];
            CNode node = m_prototypes.TryGetValue(keyword, out prototype) ? prototype.parse(tokens) : null;
            if (node == null)
            {
                error("[ERROR] " + filename + " line " + (n + 1) + ": " + lines[n].Trim());
                return;
            }
            CNode tail = tails.Pop();
            tail.Next = node;
            tails.Push(node);
            CNodeSequence block = node as CNodeSequence;
            if (block != null)
            {
                tails.Push(block.Sequence);
                opened.Push(n + 1);
            }
        }
        if (opened.Count > 0)
        {
            error("[ERROR] " + filename + " line " + opened.Peek() + ": block without end");
            return;
        }

        try
        {
            run(head);
        }
        catch (Exception e)
        {
            error("[ERROR] " + e.Message);
        }
    }

    private void run(CNode node)
    {
        for (; node != null; node = node.Next)
        {
            if (m_global.Pic != null && m_global.Pic.Stopped)
                throw new OperationCanceledException("script stopped");
            node.run();
            CNodeSequence block = node as CNodeSequence;
            if (block != null)
                while (block.Condition)
                    run(block.Sequence);
        }
    }
}
