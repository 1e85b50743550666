/*
 * Checks the main window that InWindow opens: its menu bar, its title and its start picture. It
 * also checks the message that Help › Register product shows, and the Debug sniffer, which writes
 * each frame of the receiver file to the log window's console and stops when the same item is
 * clicked again.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class MainWindowTests : InWindow
{
    [Fact]
    public void OpensWithTheMenusAndTheStartScreen()
    {
        var menus = window.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray();
        Assert.Equal(new[] { "Task", "Setup", "Debug", "View", "Help" }, menus);
        Assert.Equal("USB-DiSEqC Tool", window.Text);
        PictureBox start = Private.field<CTabBackground.Data>(window, "m_bgData").picture;
        Assert.True(start.Visible);
        Assert.NotNull(start.Image);
    }

    [Fact]
    public void RegisterShowsTheMessageWithoutALink()
    {
        Item("Help", "Register product").PerformClick();
        Assert.Equal(new[] { "No registration link is configured for this program." }, s.Messages);
    }

    [Fact]
    public void SnifferShowsTheFramesOfTheBusInTheConsoleUntilStopped()
    {
        File.WriteAllLines(s.File("receiver.dsq"), new[] { "; a receiver tunes a band, then turns it off", "70 10 C8 00", "70 10 00 00" });
        box.Receiver = s.File("receiver.dsq");
        Item("Debug", "Sniffer").PerformClick();
        RichTextBox console = window.OwnedForms.OfType<UCIIP.Log>().Single().Controls.OfType<RichTextBox>().Single();
        // Waiting for the last frame of the file means the earlier frame can be checked without a
        // second wait.
        Until(() => console.Text.Contains("[SNIFF] 70 10 00 00"));
        Assert.Contains("[SNIFF] 70 10 C8 00", console.Text);

        Item("Debug", "Sniffer").PerformClick();
        Until(() => console.Text.Contains("[SNIFF] Stop"));
    }
}
