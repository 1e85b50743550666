/*
 * Holds a pre-allocated CPic.Frame together with a name, behaviour flag bits and a per-OS minimum
 * firmware table. Filters chain through Next, so addFlagForAll can reach a whole list. Converting
 * a filter to CPic.Frame calls the virtual build, which stamps the name onto the frame. A reply is
 * passed to onAnswer, which runs the virtual check_answer and then notifies Answer observers.
 * probe matches incoming bytes against the send template and, on success, overwrites the template
 * with them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;

public class CFilter
{
    /// <summary>
    /// Each FLAG value is a distinct bit; addFlag and addFlagForAll OR them into m_flag.
    /// </summary>
    public class FLAG
    {
        public static int OPEN = 0x00000001;
        public static int READ = 0x00000002;
        public static int WRITE = 0x00000004;
        public static int CLOSE = 0x00000008;
        public static int BURST = 0x00000010;
        public static int DLNB = 0x00000020;
        public static int RESET = 0x00000080;
        public static int UNICABLE_I = 0x00000100;
        public static int UNICABLE_II = 0x00000200;
        public static int CRC = 0x00000400;
        public static int SKY = 0x00000800;
        public static int AGC = 0x00001000;
        public static int MULTI_CHOICE = 0x00002000;
        public static int GANG_MODE = 0x00004000;
        public static int SKY_UK = 0x00008000;
        public static int LORNEREX = 0x00010000;
        public static int SELLADOR = 0x00020000;
        public static int DiSEqC = 0x00040000;
    }

    /// <summary>
    /// PROBE bits are OR-ed into probe's flag argument, and each set bit adds one check.
    /// </summary>
    public class PROBE
    {
        public static int NONE = 0;
        public static int LENGTH = 1;
        public static int CRC = 2;
        public static int DLNB = 4;
        public static int RESIZE = 8;
        public static int BURST = 0x10;
    }

    /// <summary>
    /// Going through the virtual build lets a subclass fill the frame just before it is handed out.
    /// </summary>
    public static implicit operator CPic.Frame(CFilter filter)
    {
        return filter.build();
    }

    [Browsable(false)]
    public UInt32 Flag
    {
        get { return m_flag; }
    }

    [Browsable(false)]
    public CFilter Next
    {
        get { return m_next; }
        set { m_next = value; }
    }

    public delegate void AnswerEventHandler(object sender, byte[] answer);
    public event AnswerEventHandler Answer
    {
        add { m_answer += value; }
        remove { m_answer -= value; }
    }
    protected void raise_Answer(object value0, byte[] value1) // Protected
    {
        // Copying the delegate into a local means an unsubscribe between the null test and the
        // call cannot leave a null to invoke.
        AnswerEventHandler eh = m_answer;
        if (eh != null)
        {
            eh(value0, value1);
        }
    }

    [Browsable(false)]
    public String SendBuffer
    {
        get
        {
            var send = m_frame.send;
            String str;
            // A null send buffer yields an empty string instead of a hex dump.
            if (send != null)
                str = CStringConverter.ToHex(send, send.Length);
            else
                str = "";
            return str;
        }
    }

    [Browsable(false)]
    public String Name
    {
        get { return m_name; }
        set { m_name = value; }
    }

    [Browsable(false)]
    public UInt32 Sleep
    {
        get { return m_frame.sleep; }
        set { m_frame.sleep = value; }
    }

        /// Attributes ///
    protected CPic.Frame m_frame;                       /// Pre-allocated frame to communicate with the Programmer
    protected String m_name;                            /// Name of the filter
    protected UInt32 m_flag;                            /// Defines the behavior of the filter
    
    private AnswerEventHandler m_answer;                /// Pointer to "Answer" Observers. If null, no observer is associated to the filter
    private CFilter m_next;                             /// The next Filter in a simple list to simulate another construct like a vector of Filters, no explicit constructor needed

    /// <summary>
    /// The constructor fills this with four OS entries at 0; Feature returns false for any OS that
    /// is not a key here.
    /// </summary>
    private Dictionary<OS, UInt32> m_support;           /// A dictionary of the OS recognized and the version of the firmware from whom, a filter is supported. =0 -> no get_version of firmware. >0 -> min_version of firmware

    /// <summary>
    /// The checks run in order: prefix length, maximum length, then the optional LENGTH, CRC, DLNB
    /// and BURST bits, then the prefix compare. Example: match 3, 5 data bytes and an 8-byte
    /// template without RESIZE passes if bytes 0..2 agree, and it then overwrites bytes 0..4 while
    /// keeping 5..7.
    /// </summary>
    public bool probe(byte[] data, int match, uint flag)
    {
        var len = data.Length;
        var frameLenght = m_frame.send.Length;
        
        // This guarantees data holds at least match bytes for the prefix loop; a match of NONE (0)
        // skips it.
        if (match != CFilter.PROBE.NONE && len < match)
            return false;
        
        if (len > frameLenght)
            return false;

        if ((flag & CFilter.PROBE.LENGTH) != 0)
        {
            if (len != frameLenght)
                return false;
        }

        if ((flag & (CFilter.PROBE.CRC)) != 0)
        {
            if (!CCrcFrame.check(data))
                return false;
        }

        if ((flag & (CFilter.PROBE.DLNB)) != 0)
        {
            if (!CDlnbFrame.check(data))
                return false;
        }

        if ((flag & (CFilter.PROBE.BURST)) != 0)
        {
            // With BURST the last data byte must be 0xAA.
            if (data[len - 1] != 0xAA)
                return false;
        }

        // The first match bytes must equal the template; a rejected probe leaves the frame as it
        // was.
        for (int i = 0; i < match; ++i)
        {
            if (data[i] != m_frame.send[i])
                return false;
        }

        // With RESIZE the send buffer is set to exactly len bytes, so it drops any template bytes
        // left over from a shorter probe.
        if (frameLenght < len || (flag & (CFilter.PROBE.RESIZE)) != 0)
            Array.Resize<byte>(ref m_frame.send, len);

        for (int i = 0; i < len; ++i)
        {
            m_frame.send[i] = data[i];
        }
        return true;
    }

    /// <summary>
    /// The flag goes first to every filter after this one in the Next chain and then to this
    /// filter. With GANG_MODE, each filter that expects a reply is switched to no-reply.
    /// </summary>
    public void addFlagForAll(uint f)
    {
        var p = m_next;
        if (p != null)
            do
            {
                p.addFlag(f);
                p = p.m_next;
            } while (p != null);

        this.addFlag(f);
    }


    /// <summary>
    /// If exactly four firmware bytes are given, their packed value is compared. Otherwise ENTROPIC
    /// defaults to 7, BROADCOM to 0xa0000 and any other OS to 0. Example: null firmware, BROADCOM
    /// and version 0x90000 gives 0xa0000 &gt;= 0x90000, so true.
    /// </summary>
    public static bool Feature(OS os, byte[] firmware, uint version)
    {
        uint realVersion = 0x00000000;

        if (firmware != null && firmware.Length == 4)
        {
            realVersion = Module1.packVersion(firmware);
        }
        else
        {
            if (os == OS.ENTROPIC)
                realVersion = 0x00000007;
            else if (os == OS.BROADCOM)
                realVersion = 0xa0000;
        }
        
        return realVersion >= version;
    }

    public static bool Feature(OS os, byte[] firmware, CFilter filter)
    {
        // Since the comparison is unsigned, an entry of 0 (the constructor default) makes the
        // feature available for that OS regardless of firmware.
        if (filter != null && filter.m_support.ContainsKey(os))
        {
            Dictionary<OS, UInt32> i_list = filter.m_support;
            return Feature(os, firmware, i_list[os]);
        }
        return (false);
    }

    public override String ToString()
    {
        return m_name;
    }

    /// <summary>
    /// In gang mode it returns 0 without checking or notifying observers. Otherwise observers
    /// receive the raw answer even when check_answer fails, and the status is returned afterwards.
    /// </summary>
    public int onAnswer(byte[] answer)
    {
        if ((m_flag & FLAG.GANG_MODE) != 0)
            return 0;

        var status = check_answer(answer);

        AnswerEventHandler tmp = m_answer;
        if (tmp != null)
            tmp(this, answer);

        return (status);
    }

    public static int WRONG_UB_ERROR = -3;
    public static int WRONG_SIZE_ERROR = -2;

        /// Instance ///
    protected CFilter(String name, int sendMax, int rcvMax)
    {
        // The four OS entries start at 0, so Feature reports support for them until a subclass
        // raises a minimum through Support.
        m_frame = new CPic.Frame(sendMax, rcvMax);
        m_name = name;
        m_flag = 0;
        m_support = new Dictionary<OS, UInt32>();
        m_support.Add(OS.ENTROPIC, 0);
        m_support.Add(OS.BROADCOM, 0);
        m_support.Add(OS.UNICABLE, 0);
        m_support.Add(OS.TWINTUNER, 0);
    }

    /// <summary>
    /// This constructor leaves m_frame, m_name and m_support null.
    /// </summary>
    public CFilter() { }

    public virtual unsafe bool getOffset(Int32* offset)
    {
        *offset = 0;
        return false;
    }

    public virtual bool getWriteData(List<byte> data)
    {
        return false;
    }

    public void setTimeoutSec(Int32 t)
    {
        // This writes the same field as Sleep, and a negative t wraps to a large unsigned value.
        m_frame.sleep = (uint)t;
    }

    protected Dictionary<OS, UInt32> Support { get { return m_support; } set { m_support = value; } }

    protected virtual CPic.Frame build()
    {
        m_frame.name = ToString();
        return m_frame;
    }

    protected virtual int check_answer(byte[] answer)
    {
        // The status is -1 unless the answer length equals the frame's receive count; ~(-1) is 0,
        // so a matching length yields 0 (success).
        if (answer == null)
            return -1;
        
        int status = -1;

        if (answer.Length == m_frame.receive)
            status = ~status;

        return status;
    }

    protected void addFlag(UInt32 f)
    {
        // f is always OR-ed in. The GANG_MODE branch acts only if the frame still expects a reply:
        // it then also clears UNICABLE_II, zeroes receive through f2 and sets sleep and timeout to
        // 1.
        var flag = m_flag | f;
        m_flag = flag;
        if ((f & (FLAG.GANG_MODE)) != 0)
        {
            var f2 = m_frame;
            if (f2.receive != 0)
            {
                m_flag = flag & ~(uint)FLAG.UNICABLE_II;
                f2.receive = 0;
                m_frame.sleep = 1;
                m_frame.timeout = 1;
            }
        }
    }

    protected bool compare(byte[] data, int size)
    {
        // This returns true only if data is non-null, the send buffer holds at least size bytes
        // and the first size bytes match; data must itself hold at least size bytes.
        if (data != null)
        {
            var buffer = m_frame.send;
            if (buffer.Length >= size)
            {
                for (var i = 0; i < size; ++i)
                    if (data[i] != buffer[i])
                        return false;
                return true;
            }
        }
        return false;
    }

    protected bool compare(byte[] data)
    {
        // Compares against the full current send buffer, whose length probe with RESIZE may have
        // changed.
        return compare(data, m_frame.send.Length);
    }
};
