/*
 * Talks to the programmer box through CPic directly, without the worker. It covers status and
 * timing round trips, frames with and without an answer, frames stored in EEPROM, supply checks
 * and the hex file loader. Each test starts from a freshly reset box, opens the driver and reads
 * the firmware info, and Dispose closes the driver.
 */
using System;
using System.Text;
using MpUsbApi;
using Xunit;

public class TransportTests : IDisposable
{
    private readonly Programmer box = Programmer.Reset();
    private readonly CPic pic = new CPic();

    public TransportTests()
    {
        // As the worker's detection does: open the driver, then ask the firmware.
        Assert.True(pic.initDriver());
        pic.getInfo();
    }

    public void Dispose()
    {
        pic.closeDriver(true);
    }

    [Theory]
    [InlineData(CPic.CFG.CFG_SET_18V, true, 20u, 300u)]
    [InlineData(CPic.CFG.CFG_SET_0V, false, 15u, 150u)]
    public void StatusAndTimingsAreWrittenAndReadBack(CPic.CFG voltage, bool tone, uint gap, uint timeout)
    {
        pic.send_cmd(voltage, false);
        pic.send_cmd(tone ? CPic.CFG.CFG_SET_22kHz_ON : CPic.CFG.CFG_SET_22kHz_OFF, true);
        // Auto standby is set to 30 with the tone and -1 without it, and autoStandbyMin must read
        // back the same value.
        pic.setAutomaticStandby(tone ? 30 : -1);
        CPic.Status status = pic.read_status();
        Assert.Equal(voltage, status.sta_voltage);
        Assert.Equal(tone, status.sta_22kHz);
        Assert.Equal(tone ? 30 : -1, status.autoStandbyMin);
        // The third argument is xUnit's precision, so the measured voltage must match 18.0 or 0.0
        // to one decimal.
        Assert.Equal(voltage == CPic.CFG.CFG_SET_18V ? 18.0 : 0.0, status.voltages[1], 1);

        var timings = new uint[] { gap, gap, gap, timeout, gap };
        Assert.True(pic.send_timings(timings));
        Assert.Equal(timings, pic.read_timings());
        // Only three values are refused, while the set of five above was accepted.
        Assert.False(pic.send_timings(new uint[] { 1, 2, 3 }));
        Assert.Equal(-1, pic.send_cmd(CPic.CFG.INVALID, false));
    }

    [Fact]
    public void FramesAreAnsweredOrNotAsTheyExpect()
    {
        var version = new CFrameGetSwVersion();
        Assert.Equal(0, version.onAnswer(pic.send_frame(version)));
        Assert.Equal(box.Device.Firmware, version.Version);

        byte[] none = pic.send_frame(new CFramePowerOffII(1));
        // A frame that expects no answer gives an empty array, not null. Null marks a missing
        // answer, as with the output at 0 V below.
        Assert.NotNull(none);
        Assert.Empty(none);

        pic.send_cmd(CPic.CFG.CFG_SET_0V, false);
        Assert.Null(pic.send_frame(new CFrameGetSwVersion()));
    }

    [Fact]
    public void EepromFramesAreWrittenAndReadBack()
    {
        var frames = new CPic.Frame[] { new CFrameReset(), new CFramePowerOffII(3), new CFrameGetSwVersion() };
        pic.Eeprom.write(frames);
        CPic.CEeprom eeprom = pic.Eeprom;
        Assert.Equal(3, eeprom.Length);
        foreach (CPic.Frame frame in frames)
            Assert.Equal(frame.send, eeprom.readLine());
        // Frames come back in the order they were written, and reading past the last one gives
        // null.
        Assert.Null(eeprom.readLine());
    }

    [Fact]
    public void LowSupplyIsRefusedWhereThePowerIsChecked()
    {
        Assert.True(pic.DevicePowered);
        Assert.True(pic.checkLNBPower(true));
        box.Supply = 8.0;
        Assert.True(pic.DevicePowered);
        // At 8 V the device still counts as powered but checkLNBPower(false) refuses; only at 5 V
        // does DevicePowered turn false.
        Assert.False(pic.checkLNBPower(false));
        box.Supply = 5.0;
        Assert.False(pic.DevicePowered);
    }

    [Fact]
    public void MalformedHexImageIsRefusedByTheBootloaderLoader()
    {
        // The checksum of the line is wrong.
        Assert.False(new ParseLib(null).loadHexfile(Encoding.ASCII.GetBytes(":0400000001020304F3\n")));
    }
}
