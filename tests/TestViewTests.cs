/*
 * Drives two views of the main window, user bands and device status, by clicking their menu items
 * and reaching their private fields and handlers through Private, then checks the box from
 * Programmer.Reset(). SelfTestTests instead posts burn-in, long-term log and spectrum requests
 * straight to the worker that OnStandIn starts, polling status requests until the box reports
 * progress.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using UCIIP.Filters.V2.Spectrum.CSpectrumAcquisitionRun;
using Xunit;

/// <summary>Task › Test › User bands and Device status, through their views in the main window.</summary>
public class TestViewTests : InWindow
{
    [Fact]
    public void UserBandTestSwitchesTheTickedBandsOnAndOff()
    {
        Item("Task", "Test", "User bands").PerformClick();
        // The view's data sits two private levels deep: first the m_ubcmd tab, then its m_data.
        CTabUbCmd.Data view = Private.field<CTabUbCmd.Data>(Private.field<CTabUbCmd>(window, "m_ubcmd"), "m_data");
        DataGridView grid = view.grid;
        grid[view.selected.Index, 2].Value = true;
        grid[view.selected.Index, 3].Value = true;
        // Too high a frequency is clamped, for every ticked band.
        grid[view.transponder.Index, 2].Value = 99999m;
        DB_UB_Config[] bands = (DB_UB_Config[])grid.DataSource;
        // Editing row 2 alone also changed row 3, because both rows are ticked, and both now hold
        // the same clamped value.
        Assert.True(bands[2].Transponder < 99999);
        Assert.Equal(bands[2].Transponder, bands[3].Transponder);

        // OnCellContentClick is a protected handler of the grid, so the click is raised through
        // reflection.
        Private.call(grid, "OnCellContentClick", new DataGridViewCellEventArgs(view.switchOn.Index, 2));
        // 0x0C has bits 2 and 3 set, the indices of the two ticked rows, so one click switched
        // both bands on.
        Until(() => box.Device.InUse == 0x0C);
        Assert.NotEqual(0, box.Device.Tuned[2]);
        Assert.Equal(box.Device.Tuned[2], box.Device.Tuned[3]);

        // Switching off row 3 brings the mask back to zero, so the other ticked band goes off with
        // it.
        Private.call(grid, "OnCellContentClick", new DataGridViewCellEventArgs(view.switchOff.Index, 3));
        Until(() => box.Device.InUse == 0);
    }

    [Fact]
    public void StatusShowsTheDeviceItsTemperatureAndTheFrequenciesOfItsBands()
    {
        Item("Task", "Test", "Device status").PerformClick();
        CTabDevStatus status = Private.field<CTabDevStatus>(window, "m_status");
        Label[,] labels = Private.field<CTabDevStatus.Data>(status, "m_data").labels;
        DB_UB_Status[] bands = Private.field<DB_UB_Status[]>(status, "m_ub");
        // The status is filled in by later answers, so the test waits for the last band and for
        // the temperature before it reads any label.
        Until(() => bands[15].Frequency != 0 && labels[1, CTabDevStatus.Data.LABEL_TEMPERATURE].Text != "");
        Assert.StartsWith("5151", labels[1, CTabDevStatus.Data.LABEL_MODEL].Text);
        Assert.StartsWith("38", labels[1, CTabDevStatus.Data.LABEL_TEMPERATURE].Text);
        // The device has 16 bands: the next ones are not available and show no frequency.
        Assert.Equal(1210 + 4 * 48, bands[4].Frequency);
        Assert.Equal(0, bands[16].Frequency);
    }
}

/// <summary>The reads of the self-test view, through the worker.</summary>
public class SelfTestTests : OnStandIn
{
    [Fact]
    public void BurnInRunsForItsDurationAndIsReadBack()
    {
        var run = new CNvramBurnInRun { Run = true, Pattern = CNvramBurnInRun.PATTERN.SEQUENCE, Duration = 1 };
        Assert.Equal(0, Run(new CRequest(run)).ResultCode);
        var status = new CNvramBurnInStatus();
        // Run never returns null here; the check only makes each poll post a fresh status request
        // before Completed is read.
        InWindow.Until(() => Run(new CRequest(status)) != null && status.Completed);
        Assert.Equal(1, status.Time);

        var burnIn = new CBurnIn();
        Run(new CRequest(burnIn));
        // The same CBurnIn is read through two conversions: one gives its samples and the other
        // its completion status.
        CBurnIn.Samples samples = burnIn;
        Assert.True(((CBurnIn.Status)burnIn).Completed);
        Assert.Equal(1, samples.Count);
        Assert.Equal(38, samples.MaxTemperature);
    }

    [Fact]
    public void LongTermLogIsReadSectorBySector()
    {
        var status = new CNvramLtlStatus();
        InWindow.Until(() => Run(new CRequest(status)) != null && status.Hours >= 2);
        var logs = new List<CLongTermLog>();
        var req = new CRequest(CRequest.TYPE.SELFTEST_LTL);
        // Null logs passed to the handler are dropped, so only sectors actually read are counted.
        req.LongTermLog += ltl => { if (ltl != null) logs.Add(ltl); };
        Run(req);
        Assert.Equal(8, logs.Count);
        CLongTermLog.Samples first = logs[0];
        Assert.True(first.Count >= 2);
        Assert.Equal(0, logs[0].Hours);
        // The sectors after the first are not reached yet: they carry the hour they were read at.
        Assert.True(logs[1].Hours >= first.Count);
        Assert.Equal(38, first.MaxTemperature);

        Run(new CRequest(status));
        Assert.True(status.Hours >= logs[1].Hours);
        Assert.Equal(38, status.MaxTemperature);
    }

    [Fact]
    public void SpectrumIsCapturedReadAndReadAgain()
    {
        var capture = new CSpectrumAcquisitionRun { Start = 950, Stop = 1450 };
        capture.Samples = 512;
        var spectrum = new CSpectrum { Capture = capture };
        var probe = new CRequest(CRequest.TYPE.DEVICE_PROBE);
        var run = new CRequest(capture);
        // The probe and the capture go out as one chain, and the wait is on the capture's Done
        // because it is the last link.
        Run(new CRequest(new[] { probe, run }), run);
        Assert.Equal(0, run.ResultCode);

        // The read reuses what the probe request found, taken from probe.Probe.
        var read = new CRequest(CRequest.TYPE.SELFTEST_SPECTRUM) { Spectrum = spectrum, Probe = probe.Probe };
        Run(read);
        CSpectrum.Samples samples = spectrum;
        Assert.Equal(512, samples.Count);
        Assert.InRange(samples.Min, 40, 45);
        Assert.InRange(samples.Max, 75, 80);

        // Read again: a new capture, of which the device sends the packed difference.
        spectrum.readAgain();
        Run(new CRequest(CRequest.TYPE.SELFTEST_SPECTRUM) { Spectrum = spectrum, Probe = probe.Probe });
        Assert.Equal(512, samples.Count);
        Assert.InRange(samples.Max, 75, 80);
        Assert.Contains(box.Bus, f => f.Length == 3 && f[0] == 0x7F && f[1] == 0x07 && f[2] == 0xA7);
    }
}
