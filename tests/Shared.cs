using System;
using System.Collections.Generic;
using System.IO;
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
