using System.Linq;
using System.Windows.Forms;
using Xunit;

public class MainWindowTests
{
    [Fact]
    public void OpensWithTheMenusAndTheStartScreen()
    {
        using (var window = new UCIIP.MainWindow())
        {
            var menus = window.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray();
            Assert.Equal(new[] { "Task", "Setup", "Debug", "View", "Help" }, menus);
            Assert.Equal("USB-DiSEqC Tool", window.Text);
        }
    }
}
