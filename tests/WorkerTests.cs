using Xunit;

public class WorkerTests : OnStandIn
{
    [Fact]
    public void DetectsTheProgrammerAndReadsTheDevice()
    {
        ProgrammerInfo info = null;
        worker.Detection += i => info = i;
        Run(new CRequest(CRequest.TYPE.PROGRAMMER_DETECTION));
        Assert.True(info.detected);
        Assert.Equal(0x0240, worker.Firmware);

        CRequest load = Run(new CRequest(CRequest.TYPE.DEVICE_LOAD));
        Assert.Equal(5151, load.Probe.Devices[0].Item);
    }
}
