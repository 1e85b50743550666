using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using MpUsbApi;
using System.Windows.Forms;
using Xunit;

// The program keeps one device catalogue and one set of message boxes per process: the tests run
// one after the other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Temporary folder and the messages the program shows, answered with a fixed result.</summary>
public class Scratch : IDisposable
{
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "uciip-" + Guid.NewGuid().ToString("N"));
    public readonly List<string> Messages = new List<string>();
    public DialogResult Answer = DialogResult.OK;

    public Scratch()
    {
        Directory.CreateDirectory(Folder);
        Module1.Show = (owner, text, buttons, icon) => { lock (Messages) Messages.Add(text); return Answer; };
    }

    public string File(string name) { return Path.Combine(Folder, name); }

    public void Dispose()
    {
        Directory.Delete(Folder, true);
    }
}

/// <summary>A new programmer box and device on the stand-in, and the program's worker driving them.</summary>
public class OnStandIn : IDisposable
{
    protected readonly Scratch s = new Scratch();
    protected readonly Programmer box = Programmer.Reset();
    protected readonly CIPC ipc = new CIPC();
    protected readonly CWorker worker;

    public OnStandIn()
    {
        worker = new CWorker(ipc);
        worker.Start();
        Run(ipc, new CRequest(CRequest.TYPE.PROGRAMMER_DETECTION));
    }

    public void Dispose()
    {
        worker.Stop();
        for (int i = 0; i < 100 && !worker.Stopped(); i++) Thread.Sleep(50);
        s.Dispose();
    }

    /// <summary>Posts a request chain and waits for the Done of its last link.</summary>
    public static CRequest Run(CIPC ipc, CRequest req, CRequest last = null)
    {
        var done = new ManualResetEventSlim();
        (last ?? req).Done = r => done.Set();
        while (ipc.post(req) != 0) Thread.Sleep(20);
        Xunit.Assert.True(done.Wait(20000), "request " + req + " not done");
        return req;
    }

    protected CRequest Run(CRequest req, CRequest last = null)
    {
        return Run(ipc, req, last);
    }
}

/// <summary>The lines written to the program's console.</summary>
public class ConsoleLines : CConsole
{
    public readonly List<string> Text = new List<string>();
    public void write(string str) { lock (Text) Text.Add(str); }
    public void writeline(string str) { lock (Text) Text.Add(str); }
    public void clear() { }
    public void disconnect() { }
}

/// <summary>Private members of the program's views, as the tests reach them.</summary>
public static class Private
{
    public static T field<T>(object o, string name)
    {
        for (Type type = o.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            if (field != null) return (T)field.GetValue(o);
        }
        throw new MissingFieldException(o.GetType().Name, name);
    }

    public static void call(object o, string method, params object[] args)
    {
        for (Type type = o.GetType(); type != null; type = type.BaseType)
        {
            MethodInfo m = type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance);
            if (m != null) { m.Invoke(o, args); return; }
        }
        throw new MissingMethodException(o.GetType().Name, method);
    }
}

/// <summary>
/// The main window, shown, on a new stand-in box, once it has detected the programmer. The window
/// joins its views to the catalogue's devices; a new catalogue afterwards keeps the next tests
/// apart from them.
/// </summary>
public class InWindow : IDisposable
{
    protected readonly Scratch s = new Scratch();
    protected readonly Programmer box = Programmer.Reset();
    protected readonly UCIIP.MainWindow window = new UCIIP.MainWindow();

    public InWindow()
    {
        window.Show();
        Until(() => Private.field<ToolStripStatusLabel>(window, "statusLabel").Text.StartsWith("Programmer detected"));
    }

    public void Dispose()
    {
        // As closing the window does: the worker stops first, its last answers still shown.
        CWorker worker = Private.field<CWorker>(window, "m_worker");
        worker.Stop();
        Until(worker.Stopped);
        window.Dispose();
        typeof(CVersion).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        s.Dispose();
    }

    /// <summary>Lets the window handle its messages until the condition holds.</summary>
    public static void Until(Func<bool> condition)
    {
        for (int i = 0; i < 800 && !condition(); i++)
        {
            Application.DoEvents();
            Thread.Sleep(25);
        }
        Xunit.Assert.True(condition());
    }

    /// <summary>The menu item at the end of the path of texts.</summary>
    protected ToolStripMenuItem Item(params string[] path)
    {
        ToolStripItemCollection items = window.MainMenuStrip.Items;
        ToolStripMenuItem found = null;
        foreach (string text in path)
        {
            found = items.OfType<ToolStripMenuItem>().First(i => i.Text == text);
            items = found.DropDownItems;
        }
        return found;
    }
}
