using System.ComponentModel;

/// <summary>
/// Operation frames of the frame generator, listed beside the channel-change frames of each
/// standard: a user band and an 11-bit operand where the channel change carries its tuning word.
/// EN50494: E0 00 cmd (ub&lt;&lt;5 | operand bits 10..8) operand bits 7..0. Nothing else in the
/// program builds or reads them.
/// </summary>
class CFrameOpI : CUbFilterI
{
	protected CFrameOpI(int ub, string name, byte cmd, int operand) : base(ub, name, cmd, 5)
	{
		Operand = operand;
	}

	[Description("Value stored on 11 bits (from 0 to 2047)")]
	[Category("Properties")]
	public int Operand
	{
		get { return (m_frame.send[3] & 0x07) << 8 | m_frame.send[4]; }
		set
		{
			m_frame.send[3] = (byte)((m_frame.send[3] & 0xF8) | ((value >> 8) & 0x07));
			m_frame.send[4] = (byte)value;
		}
	}
}

class CFrameOpWriteI : CFrameOpI
{
	public CFrameOpWriteI(int ub, int operand) : base(ub, "Operation Write", 0x5D, operand) { }
}

class CFrameOpReadI : CFrameOpI
{
	public CFrameOpReadI(int ub, int operand) : base(ub, "Operation Read", 0x5E, operand) { }
}

/// <summary>
/// EN50607 operation frames: cmd (ub&lt;&lt;3 | operand bits 10..8) operand bits 7..0; the read
/// forms take a 3-byte answer like the user-band queries.
/// </summary>
class CFrameOpII : CUbFilterII
{
	protected CFrameOpII(int ub, string name, byte cmd, int rcv, int operand) : base(ub, name, cmd, 3, rcv)
	{
		Operand = operand;
	}

	[Description("Value stored on 11 bits (from 0 to 2047)")]
	[Category("Properties")]
	public int Operand
	{
		get { return (m_frame.send[1] & 0x07) << 8 | m_frame.send[2]; }
		set
		{
			m_frame.send[1] = (byte)((m_frame.send[1] & 0xF8) | ((value >> 8) & 0x07));
			m_frame.send[2] = (byte)value;
		}
	}
}

class CFrameOpChanWriteII : CFrameOpII
{
	public CFrameOpChanWriteII(int ub, int operand) : base(ub, "Operation Channel Write", 0x72, 0, operand) { }
}

class CFrameOpChanReadII : CFrameOpII
{
	public CFrameOpChanReadII(int ub, int operand) : base(ub, "Operation Channel Read", 0x73, 3, operand) { }
}

class CFrameOpWriteII : CFrameOpII
{
	public CFrameOpWriteII(int ub, int operand) : base(ub, "Operation Write", 0x75, 0, operand) { }
}

class CFrameOpReadII : CFrameOpII
{
	public CFrameOpReadII(int ub, int operand) : base(ub, "Operation Read", 0x76, 3, operand) { }
}

class CFrameOpReadFilteredII1 : CFrameOpII
{
	public CFrameOpReadFilteredII1(int ub, int operand) : base(ub, "Operation Read Filtered", 0x77, 3, operand) { }
}

/// <summary>
/// Extension frames of the memory access, 7F sub value with sub 0x31..0x35; the frame
/// generator lists them after the confirm frame.
/// </summary>
class CNvramExtFrame : CNvramFilter
{
	protected CNvramExtFrame(int n, int value) : base("Extension " + n, 0x7F, (byte)(0x30 + n), 3, 0)
	{
		Value = (byte)value;
	}

	[Category("Properties")]
	public byte Value
	{
		get { return m_frame.send[2]; }
		set { m_frame.send[2] = value; }
	}
}

class CNvramExtFrame1 : CNvramExtFrame { public CNvramExtFrame1(int value) : base(1, value) { } }
class CNvramExtFrame2 : CNvramExtFrame { public CNvramExtFrame2(int value) : base(2, value) { } }
class CNvramExtFrame3 : CNvramExtFrame { public CNvramExtFrame3(int value) : base(3, value) { } }
class CNvramExtFrame4 : CNvramExtFrame { public CNvramExtFrame4(int value) : base(4, value) { } }
class CNvramExtFrame5 : CNvramExtFrame { public CNvramExtFrame5(int value) : base(5, value) { } }
