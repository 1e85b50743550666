/*
 * Drives the editor window through its Setup menu items, the user band grid and the reference list
 * editor, then checks the device model, menu ticks, recorded messages and the files written. Menu
 * items are clicked with PerformClick. The grid and list controls are reached through private
 * fields, and their handlers are called privately, so the tests act as a user's clicks would. Text
 * files written with ToTxtFile are loaded again to check that the chosen setup comes back.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class EditorTests : InWindow
{
    [Fact]
    public void SetupChosenInTheMenuIsSavedAndLoadedAgain()
    {
        CDevice dev = ModelTests.CatalogueDevice(5151);
        ModelTests.Database(dev).ToTxtFile(dev, s.File("unicable.txt"));
        window.LoadFile(s.File("unicable.txt"));
        // A 5151 catalogue device saved as text and loaded starts in dynamic mode.
        Assert.Equal(CDevChannel.MODE.DYNAMIC, dev.Config.Mode);

        // Independent outputs: every band on one output only, ticked, and so in the file.
        Item("Setup", "Unicable - independent outputs").PerformClick();
        Assert.True(Item("Setup", "Unicable - independent outputs").Checked);
        // Independent outputs gives each available band a group equal to one output's mask.
        Assert.All(dev.CurrentChannelConfig.cfg.Where(c => c.Available), c => Assert.Contains(c.Group, dev.Port.Select(p => p.Mask)));
        ModelTests.Database(dev).ToTxtFile(dev, s.File("independent.txt"));

        // legacy.txt is saved before Static is chosen, so it still holds dynamic mode; choosing
        // Static then clears the Unicable tick, so these items act as one choice.
        Item("Setup", "Legacy output").PerformClick();
        Assert.True(dev.Config.Legacy);
        ModelTests.Database(dev).ToTxtFile(dev, s.File("legacy.txt"));
        Item("Setup", "Static").PerformClick();
        Assert.Equal(CDevChannel.MODE.FIXED, dev.Config.Mode);
        Assert.True(Item("Setup", "Static").Checked);
        Assert.False(Item("Setup", "Unicable").Checked);

        ModelTests.CatalogueDevice(5151);
        // Each file is loaded after a new catalogue device is built; the checks then read dev.
        window.LoadFile(s.File("legacy.txt"));
        Assert.True(dev.Config.Legacy);
        Assert.Equal(CDevChannel.MODE.DYNAMIC, dev.Config.Mode);
        ModelTests.CatalogueDevice(5151);
        window.LoadFile(s.File("independent.txt"));
        Assert.Equal(CDevConfig.OUTPUT.INDEPENDENT, dev.Config.Output);
        Assert.True(Item("Setup", "Unicable - independent outputs").Checked);
        // No message so far; loading a missing file adds exactly one, naming the file.
        Assert.Empty(s.Messages);
        window.LoadFile(s.File("missing.txt"));
        Assert.Equal(new[] { "Unsupported file: " + s.File("missing.txt") }, s.Messages);
    }

    [Fact]
    public void StaticSetupWithoutLegacyIsWrittenWithItsOwnMasksAndNoWarning()
    {
        CDevice dev = ModelTests.CatalogueDevice(5151);
        window.SetDevice(dev);
        // Static with a shared output leaves Legacy off, and the configuration frame carries the
        // device's own masks with no warning.
        Item("Setup", "Static - shared output").PerformClick();
        Assert.False(dev.Config.Legacy);
        int diseqc = dev.DiseqcMask, output = dev.OutputMask;
        var written = new CDBLornerex(CRequestParser.Config(new CRequest(new[] { dev.ToDsq(null) })));
        Assert.Empty(s.Messages);
        Assert.Equal(new[] { diseqc, output }, new[] { written.DiseqcMask, written.OutputMask });

        // Static with Legacy is what firmware below 10 cannot do: it is warned of and downgraded.
        Item("Setup", "Legacy output").PerformClick();
        written = new CDBLornerex(CRequestParser.Config(new CRequest(new[] { dev.ToDsq(null) })));
        Assert.Single(s.Messages);
        // After the downgrade both masks are written as 2.
        Assert.Equal(new[] { 2, 2 }, new[] { written.DiseqcMask, written.OutputMask });
    }

    [Fact]
    public void NamesChosenInTheUserBandGridAreTheirValuesAndShown()
    {
        CDevice dev = ModelTests.CatalogueDevice(5151);
        window.SetDevice(dev);
        Item("Setup", "User band remapping").PerformClick();
        // The grid sits in the first output tab of the window's private configuration tab.
        UCIIP.UserBandsGrid bands = Private.field<CTabDevOut[]>(Private.field<CTabDevConfig>(window, "m_cfg"), "m_out")[0].m_data;
        DataGridView grid = bands.grid;

        // Chosen names map to stored values: "UB 12" at row 8 stores index 11, and pin "7" at row
        // 1 stores 7.
        choose(grid, bands.standard.Index, 15, "EN 50494/50607");
        choose(grid, bands.remap.Index, 8, "UB 12");
        choose(grid, bands.pin.Index, 1, "7");
        DB_DEV_Config[] cfg = dev.CurrentChannelConfig.cfg;
        Assert.Equal(STANDARD.EN50XXX, cfg[15].Standard);
        Assert.Equal(11, cfg[8].Index);
        Assert.Equal(7, cfg[1].Pin);
        // FormattedValue shows the names again; row 0's pin, never chosen, shows None.
        Assert.Equal(new object[] { "EN 50494/50607", "UB 12", "None" },
            new[] { grid[bands.standard.Index, 15].FormattedValue, grid[bands.remap.Index, 8].FormattedValue, grid[bands.pin.Index, 0].FormattedValue });

        ModelTests.Database(dev).ToTxtFile(dev, s.File("chosen.txt"));
        // The first word lists the bands under the standard; row 15, counted from 0, appears as
        // band 16.
        Assert.Contains("50494=1-8,16", File.ReadAllLines(s.File("chosen.txt")).Select(l => l.Split(' ')[0]));
    }

    [Fact]
    public void CancelInTheListEditorShowsTheListsAsReloaded()
    {
        CTabRefTp refTp = Private.field<CTabRefTp>(Private.field<CTabDevOut[]>(Private.field<CTabDevConfig>(window, "m_cfg"), "m_out")[0], "m_refTp");
        CDbManager db = Private.field<CDbManager>(refTp, "m_db");
        CDbManager.Data lists = Private.field<CDbManager.Data>(db, "m_data");
        // A new list, applied but not saved, then edited and cancelled: the file's lists come back.
        Private.call(lists.add, "OnClick", System.EventArgs.Empty);
        Private.call(lists.apply, "OnClick", System.EventArgs.Empty);
        Assert.Equal(3, lists.selector.Items.Count);
        // Edit then Cancel reloads: the selector equals the manager's entries, the second is
        // selected and its transponders are bound to the grid.
        Private.call(lists.edit, "OnClick", System.EventArgs.Empty);
        Private.call(lists.cancel, "OnClick", System.EventArgs.Empty);
        Assert.Equal(db.Entries, lists.selector.Items.Cast<DB_Ref_Entry>());
        Assert.Equal(1, lists.selector.SelectedIndex);
        Assert.Equal(db.Entries[1].Transponders, lists.grid.DataSource);
    }

    /// <summary>Picks a name in a combo cell of the grid, as a click in its list does.</summary>
    private static void choose(DataGridView grid, int column, int row, string name)
    {
        // BeginEdit creates the combo editing control. Setting SelectedIndex from code does not
        // raise SelectionChangeCommitted, so that handler is called directly before EndEdit
        // commits the cell.
        grid.CurrentCell = grid[column, row];
        grid.BeginEdit(false);
        var list = (ComboBox)grid.EditingControl;
        list.SelectedIndex = list.FindStringExact(name);
        Private.call(list, "OnSelectionChangeCommitted", System.EventArgs.Empty);
        grid.EndEdit();
    }
}
