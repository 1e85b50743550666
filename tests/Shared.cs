using System;
using System.Collections.Generic;
using System.IO;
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
