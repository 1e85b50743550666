using System;
using System.Threading;
using MpUsbApi;
using Xunit;

public class WorkerTests : IDisposable
{
    private readonly Scratch s = new Scratch();
    private readonly Programmer box = Programmer.Reset();
    private readonly CIPC ipc = new CIPC();
    private readonly CWorker worker;

    public WorkerTests()
    {
        worker = new CWorker(ipc);
        worker.Start();
    }

    public void Dispose()
    {
        worker.Stop();
        for (int i = 0; i < 100 && !worker.Stopped(); i++) Thread.Sleep(50);
        s.Dispose();
    }

    /// <summary>Posts a request chain and waits for the Done of its last link.</summary>
    public static CRequest Run(CIPC ipc, CRequest req, CRequest last = null)
    {
        var done = new ManualResetEventSlim();
        (last ?? req).Done = r => done.Set();
        while (ipc.post(req) != 0) Thread.Sleep(20);
        Assert.True(done.Wait(20000), "request " + req + " not done");
        return req;
    }

    [Fact]
    public void DetectsTheProgrammerAndReadsTheDevice()
    {
        ProgrammerInfo info = null;
        worker.Detection += i => info = i;
        Run(ipc, new CRequest(CRequest.TYPE.PROGRAMMER_DETECTION));
        Assert.True(info.detected);
        Assert.Equal(0x0240, worker.Firmware);

        CRequest load = Run(ipc, new CRequest(CRequest.TYPE.DEVICE_LOAD));
        Assert.Equal(5151, load.Probe.Devices[0].Item);
    }
}
