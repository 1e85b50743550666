/*
 * Runs script files through CScript against a CPic opened on a freshly reset programmer box, and
 * reads the results from the console lines captured by ConsoleLines. The constructor makes
 * catalogue device 5151 the default, opens the driver and reads the firmware info before attaching
 * the console. Dispose closes the driver and then deletes the scratch folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MpUsbApi;
using Xunit;

public class ScriptTests : System.IDisposable
{
    private readonly Scratch s = new Scratch();
    private readonly Programmer box = Programmer.Reset();
    private readonly CPic pic = new CPic();
    private readonly ConsoleLines console = new ConsoleLines();

    public ScriptTests()
    {
        ModelTests.CatalogueDevice(5151);
        pic.initDriver();
        pic.getInfo();
        pic.Console = console;
    }

    public void Dispose()
    {
        pic.closeDriver(true);
        s.Dispose();
    }

    private string variable(string name)
    {
        // The last matching line wins, so a variable assigned more than once gives its final
        // value, which is the text after "name = ".
        string line = console.Text.LastOrDefault(l => l.EndsWith(" " + name) || l.Contains(name + " = "));
        return line == null ? null : line.Substring(line.IndexOf(name + " = ") + name.Length + 3);
    }

    [Fact]
    public void ScriptUsingEveryCommandLeavesItsVariables()
    {
        File.WriteAllText(s.File("child.scr"), "$return = $argv0 + $argv1\n$return = $return + $argc\n");
        File.WriteAllLines(s.File("all.scr"), new[] {
            "; every command of the engine", "log start", "log time",
            "pic voltage 13", "pic 22kHz off", "pic LNB_loop on", "pic firmware", "$fw = $pic",
            "pic status", "pic voltages", "pic timings", "pic timings 20 15 15 250 15", "pic powered",
            "msleep 10", "sleep 0", "$errno = 0",
            "diseqc B0 04 5A 0E", "$sw = $return", "frame 1 0 70 10 C8 00",
            "db load", "db available 2 0", "$n = $return", "db frequency 2 3", "$f3 = $return", "db pin 2 3", "$pin = $return",
            "$count = 0", "repeat 3", "  $count = $count + 1", "end",
            "$i = 0", "while $i < 4", "  $i = $i + 1", "end",
            "test $count + $i == 7", "if $test", "  $ok = 1", "end",
            "random range 5 6", "$r = $random", "random in 7 7",
            "script child.scr $n 3", "$child = $return", "log stop", "$quiet = 1", "log start", "dump" });

        // CScript is only constructed here; the assertions that follow read what it left in the
        // console and on the box.
        new CScript(s.File("all.scr"), pic, CVersion.Instance());

        // $child traces as $n 16 plus the literal 3, plus $argc 2, giving 21. $test is 1 because
        // $count 3 plus $i 4 equals 7, and that also sets $ok.
        var expected = new Dictionary<string, string> {
            { "$fw", "576" }, { "$sw", "20" }, { "$n", "16" }, { "$f3", "1306" }, { "$pin", "256" }, { "$count", "3" },
            { "$i", "4" }, { "$test", "1" }, { "$ok", "1" }, { "$r", "5" }, { "$random", "7" }, { "$child", "21" },
            { "$errno", "0" }, { "$quiet", "1" } };
        foreach (var v in expected)
            Assert.Equal(v.Value, variable(v.Key));
        // $quiet is assigned while logging is stopped, so no NODE line names it; its value can
        // only come from the dump after logging restarts.
        Assert.DoesNotContain(console.Text, l => l.Contains("NODE Variable $quiet"));
        Assert.Equal(new uint[] { 20, 15, 15, 250, 15 }, pic.read_timings());
        Assert.Equal(300, box.Device.Tuned[2]);
        // The time stamp comes from the earlier "log time" command, so every logged line starts
        // with hh:mm:ss.mmm.
        Assert.Matches(@"^\d\d:\d\d:\d\d\.\d\d\d NODE Frame send\(70 10 C8 00 \)", console.Text.First(l => l.Contains("NODE Frame")));
    }

    [Fact]
    public void SyntaxErrorIsReportedWithItsLineAndNothingRuns()
    {
        File.WriteAllLines(s.File("bad.scr"), new[] { "$a = 1", "pic voltage 0", "if $a ==", "  $b = 2", "end" });
        new CScript(s.File("bad.scr"), pic, CVersion.Instance());
        Assert.Contains(console.Text, l => l.EndsWith("bad.scr line 3: if $a =="));
        Assert.DoesNotContain(console.Text, l => l.Contains("NODE"));
        // The voltage is still 13 although "pic voltage 0" comes before the broken line, because
        // the whole file is checked before any line runs.
        Assert.Equal(13, box.Voltage);

        File.WriteAllLines(s.File("open.scr"), new[] { "$a = 1", "while $a < 2", "  $a = $a + 1" });
        new CScript(s.File("open.scr"), pic, CVersion.Instance());
        Assert.Contains(console.Text, l => l.EndsWith("open.scr line 2: block without end"));
        Assert.DoesNotContain(console.Text, l => l.Contains("NODE"));
    }
}
