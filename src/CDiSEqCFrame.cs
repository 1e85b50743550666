using System.Collections.Generic;

/// <summary>
/// Plain DiSEqC 1.0/2.0 command: E0 10 cmd [data], or E2 10 cmd [data] when a reply is wanted.
/// A reply is E4 followed by one data byte.
/// </summary>
public class CDiSEqCFrame : CFilter
{
    private static readonly Dictionary<byte, string> NAMES = new Dictionary<byte, string>
    {
        { 0x00, "Reset" }, { 0x02, "Standby" }, { 0x03, "Power on" }, { 0x10, "Read status" },
        { 0x14, "Read configuration" }, { 0x15, "Read switches" }, { 0x38, "Write N0" }, { 0x39, "Write N1" }
    };

    private static string name(byte cmd)
    {
        string name;
        return "[DiSEqC] " + (NAMES.TryGetValue(cmd, out name) ? name : "Command " + cmd.ToString("X2"));
    }

    public CDiSEqCFrame(byte cmd, bool reply)
        : base(name(cmd), (cmd == 0x38 || cmd == 0x39) ? 4 : 3, reply ? 2 : 0)
    {
        m_flag = (uint)FLAG.DiSEqC;
        m_frame.send[0] = (byte)(reply ? 0xE2 : 0xE0);
        m_frame.send[1] = 0x10;
        m_frame.send[2] = cmd;
    }

    /// <summary>Any E0..E3 frame of 3 or 4 bytes.</summary>
    public static CDiSEqCFrame fromArray(byte[] data)
    {
        if (data == null || data.Length < 3 || data.Length > 4 || (data[0] & 0xFC) != 0xE0)
            return null;
        CDiSEqCFrame frame = new CDiSEqCFrame(data[2], (data[0] & 0x02) != 0);
        frame.m_frame.send = (byte[])data.Clone();
        return frame;
    }

    protected override int check_answer(byte[] answer)
    {
        int status = base.check_answer(answer);
        if (status == 0 && answer.Length != 0 && answer[0] != 0xE4)
            status = -1;
        return status;
    }
}
