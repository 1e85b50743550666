/*
 * Drives the worker through requests handed to Run and checks the results on the request objects,
 * the worker's Detection and Progress events, and the box object's state. The cases cover
 * programmer detection and device load, request chains, programmer settings, saving and loading a
 * configuration, scripts, and firmware update. Each test reads back what it wrote in a later
 * request.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

public class WorkerTests : OnStandIn
{
    [Fact]
    public void DetectsTheProgrammerAndReadsTheDevice()
    {
        // Starts as null, so if Detection never fires, the next assert throws instead of passing.
        ProgrammerInfo info = null;
        worker.Detection += i => info = i;
        Run(new CRequest(CRequest.TYPE.PROGRAMMER_DETECTION));
        Assert.True(info.detected);
        Assert.Equal(0x0240, worker.Firmware);

        CRequest load = Run(new CRequest(CRequest.TYPE.DEVICE_LOAD));
        Assert.Equal(5151, load.Probe.Devices[0].Item);
    }

    [Fact]
    public void ChainGoesOnPastAFailedLinkThatContinuesOnErrorAndEndsAtFullProgress()
    {
        CProgress progress = null;
        // Null reports are skipped, so the last non-null progress is what gets checked.
        worker.Progress += p => { if (p != null) progress = p; };
        box.Supply = 5;
        var enter = new CRequest(CRequest.TYPE.PROGRAMMER_ENTER_PROG, true);
        var timings = new CRequest(CRequest.TYPE.PROGRAMMER_TIMINGS);
        // The true flag on enter lets the chain go on after enter fails with -3. Run also gets
        // timings, the chain's last link.
        Run(new CRequest(new[] { enter, timings }), timings);
        Assert.Equal(-3, enter.ResultCode);
        Assert.Equal(0, timings.ResultCode);
        Assert.NotNull(timings.Timings);
        Assert.Equal(100, progress.Percent);
    }

    [Fact]
    public void ProgrammerSettingsAreAppliedAndTheDefaultsRestored()
    {
        var timings = new uint[] { 20, 15, 15, 250, 15 };
        Run(new CRequest(CRequest.TYPE.PROGRAMMER_TIMINGS) { Timings = timings });
        // A timings request with no Timings set reads back the values just written.
        Assert.Equal(timings, Run(new CRequest(CRequest.TYPE.PROGRAMMER_TIMINGS)).Timings);
        var status = new CPic.Status(CPic.CFG.CFG_SET_18V, true, false) { btnFunction = CPic.BtnFunction.SCAN_SWITCH, autoStandbyMin = 30 };
        CPic.Status applied = Run(new CRequest(CRequest.TYPE.PROGRAMMER_STATUS) { Status = status }).Status;
        Assert.Equal(18.0, applied.voltages[1], 1);
        Assert.Equal(new object[] { CPic.CFG.CFG_SET_18V, true, false, CPic.BtnFunction.SCAN_SWITCH, 30 },
            new object[] { applied.sta_voltage, applied.sta_22kHz, applied.sta_loop, applied.btnFunction, applied.autoStandbyMin });

        // Task > Restore programmer defaults, as the programmer view posts it.
        var view = new PRIRIRO.CTabProgrammer();
        // Follows Next to the chain's tail and passes it to Run with the head, the same way the
        // chain test does.
        view.Request += (o, r) => { CRequest last = r; while (last.Next != null) last = last.Next; Run(r, last); };
        view.setDefault();
        Assert.Equal(PRIRIRO.CTabProgrammer.Default_Timings, Run(new CRequest(CRequest.TYPE.PROGRAMMER_TIMINGS)).Timings);
        Assert.Equal(13, box.Voltage);
        Assert.False(box.Tone);
        Assert.Equal(0, box.Button);
    }

    [Fact]
    public void ConfigurationSavedToTheProgrammerIsLoadedBack()
    {
        CDevice dev = ModelTests.CatalogueDevice(5151);
        dev.CurrentChannelConfig.cfg[1].Frequency = 1262;
        // The filter from ToDsq carries the edited frequency 1262, which the load below must
        // return.
        Run(new CRequest(CRequest.TYPE.PROGRAMMER_SEND_FRAME) { Filter = dev.ToDsq(null).Filter });
        ModelTests.CatalogueDevice(5151);
        CRequest load = Run(new CRequest(CRequest.TYPE.PROGRAMMER_LOAD));
        Assert.Equal(1262, load.Probe.Devices[0].CurrentChannelConfig.cfg[1].Frequency);
    }

    [Fact]
    public void ScriptRunsOnTheWorkerIntoTheConsole()
    {
        var console = new ConsoleLines();
        worker.console_add(console);
        // The script sets $a to 2 + 3 and dumps it, so the console should show "$a = 5".
        File.WriteAllLines(s.File("sum.scr"), new[] { "$a = 2 + 3", "dump" });
        Run(new CRequest(CRequest.TYPE.SCRIPT) { Filename = s.File("sum.scr") });
        Assert.Contains(console.Text, l => l.Contains("$a = 5"));
    }

    [Fact]
    public void FirmwareUpdateGoesThroughTheBootloaderAndDetectsAgain()
    {
        int detections = 0;
        worker.Detection += i => detections++;
        // An Intel HEX image with one record of four data bytes at address 0, then the end-of-file
        // record. The update should write them to flash and set off exactly one new detection.
        Run(new CFwUpdateRequest(Encoding.ASCII.GetBytes(":0400000001020304F2\n:00000001FF\n")));
        Assert.Equal(new byte[] { 1, 2, 3, 4 }, new ArraySegment<byte>(box.Flash, 0, 4));
        Assert.Equal(1, detections);
    }
}
