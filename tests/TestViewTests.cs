using System.Collections.Generic;
using System.Threading;
using Utils;
using UCIIP.Filters.V2.Spectrum.CSpectrumAcquisitionRun;
using Xunit;

/// <summary>The frames and reads of the user-band test, status and self-test views, through the worker.</summary>
public class TestViewTests : OnStandIn
{
    private static DB_UB_Config band(STANDARD standard, int ub, int pin)
    {
        return new DB_UB_Config { standard = standard, ub = ub, frequency = 1258, transponder = 11500, polarization = POLARIZATION.HORIZONTAL, position = POSITION.B, pin = pin };
    }

    private uint inUse()
    {
        var used = new CFrameUbInUse();
        Run(new CRequest(used));
        return used.Mask;
    }

    [Fact]
    public void UserBandTestSwitchesBandsOnAndOff()
    {
        LO lo = LO.LO_9750_10600();
        Run(new CRequest(CShell.yz(band(STANDARD.EN50607, 1, 256), lo)));
        Assert.Equal(2u, inUse());
        Assert.Equal(0x06, box.Device.Switches[1]);
        Assert.Equal(1750, box.Device.Tuned[1]);

        // EN50494 addresses the band by its own frequency; a PIN the device does not hold is ignored.
        Run(new CRequest(CShell.yz(band(STANDARD.EN50494, 2, 256), lo)));
        Run(new CRequest(CShell.yz(band(STANDARD.EN50494, 3, 7), lo)));
        Assert.Equal(6u, inUse());

        Run(new CRequest(CShell.yz(band(STANDARD.EN50607, 1, 256), null)));
        Assert.Equal(4u, inUse());
    }

    [Fact]
    public void StatusReadsTemperatureMasksAndBands()
    {
        Run(new CRequest(CShell.yz(band(STANDARD.EN50607, 4, 256), LO.LO_9750_10600())));
        var temperature = new CFrameGetTemperature();
        var masks = new CFilter[] { new CFrameUbAvail(), new CFrameUbInUse(), new CFrameUbPin() };
        var probe = new CRequest(CRequest.TYPE.DEVICE_PROBE);
        var last = new CRequest(masks);
        Run(new CRequest(new[] { probe, new CRequest(temperature), last }), last);
        Assert.Equal(5151, probe.Probe.Devices[0].Item);
        Assert.Equal(38, temperature.Temperature);
        Assert.Equal(new uint[] { 0xFFFF, 0x10, 0 }, new[] { ((CUnicableQuery)masks[0]).Mask, ((CUnicableQuery)masks[1]).Mask, ((CUnicableQuery)masks[2]).Mask });

        var frequency = new CFrameUbFreq(4);
        var switches = new CFrameUbSwitches(4);
        frequency.Next = switches;
        Run(new CRequest(frequency, true));
        Assert.Equal(1210 + 4 * 48, frequency.Frequency);
        Assert.Equal(0x06, switches.Switch);
    }

    [Fact]
    public void BurnInRunsForItsDurationAndIsReadBack()
    {
        var run = new CNvramBurnInRun { Run = true, Pattern = CNvramBurnInRun.PATTERN.SEQUENCE, Duration = 1 };
        Assert.Equal(0, Run(new CRequest(run)).ResultCode);
        Thread.Sleep(1500);
        var status = new CNvramBurnInStatus();
        Run(new CRequest(status));
        Assert.True(status.Completed);
        Assert.Equal(1, status.Time);

        var burnIn = new CBurnIn();
        Run(new CRequest(burnIn));
        CBurnIn.Samples samples = burnIn;
        Assert.True(((CBurnIn.Status)burnIn).Completed);
        Assert.Equal(1, samples.Count);
        Assert.Equal(38, samples.MaxTemperature);
    }

    [Fact]
    public void LongTermLogIsReadSectorBySector()
    {
        Thread.Sleep(2100);
        var logs = new List<CLongTermLog>();
        var req = new CRequest(CRequest.TYPE.SELFTEST_LTL);
        req.LongTermLog += ltl => { if (ltl != null) logs.Add(ltl); };
        Run(req);
        Assert.Equal(8, logs.Count);
        CLongTermLog.Samples first = logs[0];
        Assert.InRange(first.Count, 2, 20);
        Assert.Equal(0, logs[0].Hours);
        Assert.InRange(logs[1].Hours, first.Count, first.Count + 5);
        Assert.Equal(38, first.MaxTemperature);

        var status = new CNvramLtlStatus();
        Run(new CRequest(status));
        Assert.InRange(status.Hours, first.Count, first.Count + 10);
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
        Run(new CRequest(new[] { probe, run }), run);
        Assert.Equal(0, run.ResultCode);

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
