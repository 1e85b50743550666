using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// Program-wide switches and helpers shared by the views, the worker and the device model.
/// </summary>
public static partial class Module1
{
    /// <summary>Edition switches: the Debug menu and its jobs are part of this program.</summary>
    public static bool FULL_VERSION = true;
    public static bool STATIC_ONLY = false;
    /// <summary>User toggle of View > Advanced mode, off at start.</summary>
    public static bool ADVANCED_MODE = false;

    /// <summary>
    /// Shows a message box on the UI thread, whichever thread asks; where no one can answer (a
    /// test run) another handler can take its place.
    /// </summary>
    public static Func<IWin32Window, string, MessageBoxButtons, MessageBoxIcon, DialogResult> Show = show;

    private static DialogResult show(IWin32Window owner, string text, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
        Form main = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
        if (main != null && main.InvokeRequired)
            return (DialogResult)main.Invoke(new Func<IWin32Window, string, MessageBoxButtons, MessageBoxIcon, DialogResult>(show), null, text, buttons, icon);
        return MessageBox.Show(owner ?? main, text, Application.ProductName, buttons, icon);
    }

    /// <summary>Error or information box.</summary>
    public static void showError(string msg)
    {
        Show(null, msg, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    public static void showMessage(string msg)
    {
        Show(null, msg, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    /// <summary>Warning that the user confirms with OK.</summary>
    public static bool confirmWarning(IWin32Window owner, string msg)
    {
        return Show(owner, msg, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK;
    }

    /// <summary>Asks to connect the programmer to another port; OK goes on.</summary>
    public static bool askToConnect(IWin32Window owner, string msg)
    {
        return Show(owner, msg, MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK;
    }

    /// <summary>Yes/No question.</summary>
    public static bool askYesNo(IWin32Window owner, string msg)
    {
        return Show(owner, msg, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
    }

    public static void Sleep(uint ms)
    {
        Thread.Sleep((int)ms);
    }

    /// <summary>Progress window of block index out of count inside atom.</summary>
    public static CProgress.CAtom progressSlice(CProgress.CAtom atom, int index, int count)
    {
        if (atom != null && count > 0)
            atom.setBoundaries((uint)(atom.Count * index / count), (uint)(atom.Count * (index + 1) / count));
        return atom;
    }

    /// <summary>Four version bytes, most significant first.</summary>
    public static uint packVersion(byte[] version)
    {
        return (uint)(version[0] << 24 | version[1] << 16 | version[2] << 8 | version[3]);
    }

    /// <summary>"a.b.c.d" (or fewer parts) packed one byte each, last part lowest; 0 on error.</summary>
    public static int versionStrToInt(string version)
    {
        if (version == null) return 0;
        string[] parts = version.Split('.');
        if (parts.Length > 4) return 0;
        int value = 0;
        foreach (string part in parts)
        {
            byte b;
            if (!byte.TryParse(part.Trim(), out b)) return 0;
            value = value << 8 | b;
        }
        return value;
    }

    /// <summary>Scratch file of the configuration loader.</summary>
    public static string configScratchFile()
    {
        return Path.GetTempFileName();
    }

    /// <summary>Temporary text file written beside a dLNB file.</summary>
    public static string dlnbTextFile()
    {
        return Path.GetTempFileName();
    }

    /// <summary>Word index of a sample buffer, high byte first.</summary>
    public static int peek_word(byte[] data, int index)
    {
        return data[2 * index] << 8 | data[2 * index + 1];
    }

    /// <summary>Inserts a tab page at index (or last) unless the control already holds it.</summary>
    public static void InsertTab(TabControl tabs, TabPage page, int index)
    {
        if (!tabs.TabPages.Contains(page))
            tabs.TabPages.Insert(Math.Min(index, tabs.TabPages.Count), page);
    }

    /// <summary>The dropped file when it is a configuration file (.dsq, .bin, .txt), else null.</summary>
    public static string checkDsqFile(DragEventArgs e)
    {
        string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
        if (files == null || files.Length == 0) return null;
        string ext = Path.GetExtension(files[0]).ToLowerInvariant();
        return ext == ".dsq" || ext == ".bin" || ext == ".txt" ? files[0] : null;
    }

    /// <summary>Tooltip of a value range, e.g. "Bandwidth (from 1 MHz to 64 MHz)".</summary>
    public static string Range(string name, int min, int max)
    {
        return name + " (from " + min + " MHz to " + max + " MHz)";
    }

    /// <summary>Shows or hides a property in a PropertyGrid by changing its Browsable attribute.</summary>
    public static void Edit_property(System.ComponentModel.BrowsableAttribute attribute, bool browsable)
    {
        FieldInfo field = typeof(System.ComponentModel.BrowsableAttribute).GetField("browsable", BindingFlags.NonPublic | BindingFlags.Instance);
        if (field != null) field.SetValue(attribute, browsable);
    }

    /// <summary>Prompt of the multi-chip write: which outputs the programmer must be plugged into.</summary>
    public static string getConnectMsg(uint instance, int portInc)
    {
        long first = instance * portInc + 1;
        string outputs = portInc > 1 ? first + "-" + (first + portInc - 1) : first.ToString();
        return "Connect the programmer to output " + outputs + " and press OK";
    }
}

/// <summary>
/// Files dropped on a view.
/// </summary>
public static class DragTools
{
    /// <summary>The first dropped file, of any kind, else null.</summary>
    public static string getFirstAttachment(System.Windows.Forms.DragEventArgs e)
    {
        string[] files = e.Data.GetData(System.Windows.Forms.DataFormats.FileDrop) as string[];
        return files != null && files.Length > 0 ? files[0] : null;
    }
}
