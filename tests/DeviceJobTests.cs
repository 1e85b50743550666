using System.IO;
using UCIIP.Devices;
using Xunit;

/// <summary>The jobs that read and write the connected device, through the worker on the stand-in.</summary>
public class DeviceJobTests : OnStandIn
{
    private CDevice load()
    {
        CRequest req = Run(new CRequest(CRequest.TYPE.DEVICE_LOAD));
        Assert.True(req.Probe.Answer);
        return req.Probe.Devices[0];
    }

    /// <summary>Writes the device's configuration as the view's Send to device does, then resets it.</summary>
    private void send(CDevice dev)
    {
        var reqs = new CRequestList();
        reqs.createProgRequest(dev.ToDsq(null));
        CRequest last = reqs;
        while (last.Next != null) last = last.Next;
        Assert.Equal(0, Run(reqs, last).ResultCode);
        Run(new CRequest(new CFrameReset()));
    }

    [Fact]
    public void SentConfigurationIsReadBackAndTheFactoryOneRestored()
    {
        CDevice dev = load();
        dev.CurrentChannelConfig.cfg[1].Frequency = 1262;
        send(dev);
        Assert.Equal(1, box.Device.Resets);
        Assert.Equal(1262, load().CurrentChannelConfig.cfg[1].Frequency);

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
    public void DumpIsTheDeviceImageAndOpensAsAFile()
    {
        Run(new CRequest(CRequest.TYPE.DEVICE_DUMP) { Filename = s.File("dump.bin") });
        Assert.Equal(box.Device.Perso, File.ReadAllBytes(s.File("dump.bin")));
        Assert.Equal(5151, CVersion.Instance().load(s.File("dump.bin")).Devices[0].Item);
    }

    [Fact]
    public void DsqFileIsSentFrameByFrame()
    {
        CDevice dev = load();
        dev.CurrentChannelConfig.cfg[2].Frequency = 1300;
        ModelTests.Database(dev).ToDsqFile(dev, s.File("edited.dsq"));
        CRequest file = CProbeFilter.load(s.File("edited.dsq"));
        CRequest last = file;
        while (last.Next != null) last = last.Next;
        Run(file, last);
        Assert.Equal(1300, load().CurrentChannelConfig.cfg[2].Frequency);
    }

    [Fact]
    public void DlnbUpdateChangesAStaticDeviceThatAllowsIt()
    {
        CDevice dev = ModelTests.CatalogueDevice(5376);
        box.Device.Os = "BROADCOM";
        box.Device.Firmware = 0x150000;
        box.Device.Perso = ModelTests.binary(dev, s);
        dev.CurrentChannelConfig.cfg[0].Frequency = 1220;
        var dlnb = new DLNB { sid = 1, ubid = 3 };
        ParseLib.genDlnbFile(s.File("update.lnb"), dlnb, ModelTests.binary(dev, s));
        CRequest chain = CRequestParser.Dlnb(CProbeFilter.load(s.File("update.lnb")));

        Run(chain);
        Assert.Equal(1210, load().CurrentChannelConfig.cfg[0].Frequency);

        dev = ModelTests.CatalogueDevice(5376);
        dev.setDlnb();
        box.Device.Perso = ModelTests.binary(dev, s);
        Run(chain);
        dev = load();
        Assert.Equal(1220, dev.CurrentChannelConfig.cfg[0].Frequency);
        Assert.Equal(3, dev.Config.DlnbStatus.VersionID);
        Assert.True(dev.Config.DlnbStatus.UpdatedOnce);
    }
}
