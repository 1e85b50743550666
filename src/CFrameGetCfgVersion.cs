/*
 * Describes a request frame that reads a four-byte configuration version from the device. When the
 * inherited answer check returns 0, check_answer copies answer bytes 2 to 5, and both Version and
 * Dec read that stored copy. fromArray builds a new frame and returns it only when probe accepts
 * the given bytes.
 */
using System;
using System.ComponentModel;

public class CFrameGetCfgVersion : CCrcFrame
{
    protected byte[] m_version;

    public CFrameGetCfgVersion() : base("Get Config Version", 160, 7)
    {
        Support[OS.LINUX] = 0x201010Cu;
        Support[OS.LTE] = 8;
        Support[OS.WINDOWS] = 0xc0000;
        Support[OS.LINUX2] = 1;
        m_flag = 0x10000u;
    }

    public static CFrameGetCfgVersion fromArray(byte[] data)
    {
        CFrameGetCfgVersion frame = new CFrameGetCfgVersion();
        return frame.probe(data, 2, 3) ? frame : (CFrameGetCfgVersion)null;
    }

    [Browsable(false)]
    public uint Version
    {
        get
        {
            byte[] data = m_version;
            // The four bytes are packed big-endian, so bytes 1, 2, 3, 4 give 0x01020304. With no
            // stored version the result is 0.
            return data == null ? 0 : (uint)((((((data[0] << 8) | data[1]) << 8) | data[2]) << 8) | data[3]);
        }
    }

    [DisplayNameAttribute("Version"), CategoryAttribute("Response")]
    public string Dec { get { return CStringConverter.firmware(m_version, '.'); } }

    protected override int check_answer(byte[] answer)
    {
        byte[] t;
        int probe = base.check_answer(answer);
        // The old result is cleared first so that a failed answer leaves no earlier version
        // behind.
        m_version = null;
        if(probe == 0)
        {
            t = new byte[4];
            t[0] = answer[2];
            t[1] = answer[3];
            t[2] = answer[4];
            t[3] = answer[5];
            m_version = t;
        }
        return probe;
    }
}
