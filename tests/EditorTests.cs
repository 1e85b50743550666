using System.Linq;
using System.Windows.Forms;
using Xunit;

public class EditorTests
{
    private static ToolStripMenuItem item(ToolStrip strip, params string[] path)
    {
        ToolStripItemCollection items = strip.Items;
        ToolStripMenuItem found = null;
        foreach (string text in path)
        {
            found = items.OfType<ToolStripMenuItem>().First(i => i.Text == text);
            items = found.DropDownItems;
        }
        return found;
    }

    /// <summary>
    /// A window joins the views to the catalogue's devices; a new catalogue keeps the next tests
    /// apart from this window's views.
    /// </summary>
    public static void NewCatalogue()
    {
        typeof(CVersion).GetField("m_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
    }

    [Fact]
    public void SetupChosenInTheMenuIsSavedAndLoadedAgain()
    {
        using (var s = new Scratch())
        using (var window = new UCIIP.MainWindow())
        try
        {
            CDevice dev = ModelTests.CatalogueDevice(5151);
            ModelTests.Database(dev).ToTxtFile(dev, s.File("unicable.txt"));
            window.LoadFile(s.File("unicable.txt"));
            Assert.Equal(CDevChannel.MODE.DYNAMIC, dev.Config.Mode);

            item(window.MainMenuStrip, "Setup", "Legacy output").PerformClick();
            Assert.True(dev.Config.Legacy);
            ModelTests.Database(dev).ToTxtFile(dev, s.File("legacy.txt"));
            item(window.MainMenuStrip, "Setup", "Static").PerformClick();
            Assert.Equal(CDevChannel.MODE.FIXED, dev.Config.Mode);
            Assert.True(item(window.MainMenuStrip, "Setup", "Static").Checked);
            Assert.False(item(window.MainMenuStrip, "Setup", "Unicable").Checked);

            ModelTests.CatalogueDevice(5151);
            window.LoadFile(s.File("legacy.txt"));
            Assert.True(dev.Config.Legacy);
            Assert.Equal(CDevChannel.MODE.DYNAMIC, dev.Config.Mode);
            Assert.Empty(s.Messages);
            window.LoadFile(s.File("missing.txt"));
            Assert.Equal(new[] { "Unsupported file: " + s.File("missing.txt") }, s.Messages);
        }
        finally
        {
            NewCatalogue();
        }
    }
}
