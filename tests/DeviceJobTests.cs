/*
 * Runs the program's device jobs (load, probe, dump, configuration writes, .dsq files and the dLNB
 * update) through Run against the emulated box, then checks the result by loading the device
 * again, by reading the emulated device's state or by reading the files the jobs wrote. In three
 * tests a channel frequency is changed, pushed by one route and read back with load, so seeing the
 * new value proves the write reached the device. Some tests first set the emulated device's
 * firmware, OS or image, so the job meets a different device.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using UCIIP.Devices;
using Xunit;

/// <summary>The jobs that read and write the connected device, through the worker on the stand-in.</summary>
public class DeviceJobTests : OnStandIn
{
    /// <summary>
    /// Runs a DEVICE_LOAD job and returns the first device the probe found; if the box did not
    /// answer, the assert stops the test here.
    /// </summary>
    private CDevice load()
    {
        CRequest req = Run(new CRequest(CRequest.TYPE.DEVICE_LOAD));
        Assert.True(req.Probe.Answer);
        return req.Probe.Devices[0];
    }

    /// <summary>Writes the device's configuration as the view's Send to device does, then resets it.</summary>
    private void send(CDevice dev)
    {
        // createProgRequest builds a chain of requests linked through Next; the loop finds its
        // tail, and Run is given both ends of the chain.
        var reqs = new CRequestList();
        reqs.createProgRequest(dev.ToDsq(null));
        CRequest last = reqs;
        while (last.Next != null) last = last.Next;
        Assert.Equal(0, Run(reqs, last).ResultCode);
        // The reset frame reboots the device after the write; the test checks for that one reset.
        Run(new CRequest(new CFrameReset()));
    }

    [Fact]
    public void SentConfigurationIsReadBackAndTheFactoryOneRestored()
    {
        CDevice dev = load();
        dev.CurrentChannelConfig.cfg[1].Frequency = 1262;
        send(dev);
        // Exactly one reset: the one send issued after writing.
        Assert.Equal(1, box.Device.Resets);
        Assert.Equal(1262, load().CurrentChannelConfig.cfg[1].Frequency);

        // Restoring factory database DB0 and resetting in one request brings channel 1 back to the
        // 1258 expected after the factory reset.
        var reset = new CLornerexResetDB { Input = FactoryResetInput.DB0_Quattro_Default };
        Assert.Equal(0, Run(new CRequest(new CFilter[] { reset, new CFrameReset() })).ResultCode);
        Assert.Equal(1258, load().CurrentChannelConfig.cfg[1].Frequency);
    }

    [Fact]
    public void ProbeFindsTheDeviceOrNone()
    {
        CVersion.Probe probe = Run(new CRequest(CRequest.TYPE.DEVICE_PROBE)).Probe;
        Assert.True(probe.Answer);
        Assert.Equal(20u, probe.Firmware);
        Assert.Equal("UNI-5151", probe.FriendlyName);

        // A device of no catalogue family answers, but is not recognised.
        box.Device.Firmware = 0x01030016;
        box.Device.Perso = new byte[CDBLornerex.Size];
        probe = Run(new CRequest(CRequest.TYPE.DEVICE_PROBE)).Probe;
        Assert.True(probe.Answer);
        Assert.Empty(probe.Devices);
    }

    [Fact]
    public void DumpIsTheDeviceImage()
    {
        Run(new CRequest(CRequest.TYPE.DEVICE_DUMP) { Filename = s.File("dump.bin") });
        // The dump file must equal the device's image byte for byte.
        Assert.Equal(box.Device.Perso, File.ReadAllBytes(s.File("dump.bin")));
    }

    [Fact]
    public void DsqFileIsSentFrameByFrame()
    {
        CDevice dev = load();
        dev.CurrentChannelConfig.cfg[2].Frequency = 1300;
        // The edited device is written as a .dsq file, loaded back as a request chain and run in
        // full, so the change reaches the device only through the file's frames.
        ModelTests.Database(dev).ToDsqFile(dev, s.File("edited.dsq"));
        CRequest file = CProbeFilter.load(s.File("edited.dsq"));
        CRequest last = file;
        while (last.Next != null) last = last.Next;
        Run(file, last);
        Assert.Equal(1300, load().CurrentChannelConfig.cfg[2].Frequency);
    }

    /// <summary>Saves the device's configuration as .lnb, answering the dLNB dialog with the given choices.</summary>
    private static void saveLnb(CDevice dev, string file, Action<DLNB> choose)
    {
        // The tick answers the dialog that ToLnbFile opens: it waits for the dialog to appear,
        // stops the timer so it acts only once, sets the choices on the grid's DLNB object and
        // clicks OK.
        var answer = new Timer { Interval = 50 };
        answer.Tick += (o, e) =>
        {
            var dialog = Application.OpenForms.OfType<UCIIP.DLNBDlg>().FirstOrDefault();
            if (dialog == null) return;
            answer.Stop();
            choose((DLNB)dialog.Controls.OfType<PropertyGrid>().Single().SelectedObject);
            dialog.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
        };
        answer.Start();
        ModelTests.Database(dev).ToLnbFile(dev, file);
        answer.Dispose();
    }

    [Fact]
    public void DlnbUpdateOfItsFilesChangesAStaticDeviceThatAllowsIt()
    {
        // The box's device is given this dLNB catalogue device's own image, with the OS and
        // firmware set above.
        CDevice dev = ModelTests.CatalogueDevice(5376);
        dev.setDlnb();
        box.Device.Os = "BROADCOM";
        box.Device.Firmware = 0x150000;
        box.Device.Perso = ModelTests.binary(dev, s);
        dev.CurrentChannelConfig.cfg[0].Frequency = 1220;
        saveLnb(dev, s.File("update.lnb"), dlnb => { dlnb.sid = 1; dlnb.ubid = 3; dlnb.pid = 0x1234; dlnb.genDLNFile = dlnb.genTSFile = true; });

        // Raw file: the identifiers, then the bytes of the .lnb's frames; TS file: those bytes in
        // packets on the PID.
        byte[] frames = File.ReadAllLines(s.File("update.lnb")).Where(l => !l.StartsWith(";"))
            .SelectMany(l => l.Split(' ').Where(t => t != "").Select(t => Convert.ToByte(t, 16))).ToArray();
        byte[] raw = File.ReadAllBytes(s.File("update.dln"));
        // The eight-byte header carries the PID 0x1234, sid 1 and ubid 3 chosen above.
        Assert.Equal(new byte[] { 0, 0x12, 0x34, 0, 1, 3, 1, 4 }, raw.Take(8));
        Assert.Equal(frames, raw.Skip(8));
        byte[] ts = File.ReadAllBytes(s.File("update.ts"));
        // Each 188-byte TS packet holds 184 payload bytes after a 4-byte header, so the length is
        // rounded up to whole packets: 400 raw bytes give (400+183)/184 = 3 packets, 564 bytes.
        Assert.Equal((raw.Length + 183) / 184 * 188, ts.Length);
        // 0x47 is the TS sync byte; 0x52 0x34 hold the payload-start bit and the 13-bit PID
        // 0x1234, and 0x10 means payload only with continuity counter 0.
        Assert.Equal(new byte[] { 0x47, 0x52, 0x34, 0x10 }, ts.Take(4));
        // The payloads joined and cut at raw's length give raw back, so any padding sits after the
        // data in the last packet.
        Assert.Equal(raw, Enumerable.Range(0, ts.Length / 188).SelectMany(p => ts.Skip(p * 188 + 4).Take(184)).Take(raw.Length));

        // Task > dLNB with the .lnb.
        Run(CRequestParser.Dlnb(CProbeFilter.load(s.File("update.lnb"))));
        dev = load();
        // The frequency, VersionID 3 (the ubid chosen) and the updated-once flag show that the
        // update was applied.
        Assert.Equal(1220, dev.CurrentChannelConfig.cfg[0].Frequency);
        Assert.Equal(3, dev.Config.DlnbStatus.VersionID);
        Assert.True(dev.Config.DlnbStatus.UpdatedOnce);
    }
}
