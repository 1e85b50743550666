/*
 * Asks for a user band's bandwidth with command 0x81 and reports the reply through both the
 * Bandwidth property and the BW event. check_answer resets the stored value and lets the base
 * chain validate the answer. It then fires BW with the user band and the result, which is 0
 * whenever validation or the reply checks fail.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

class CFrameUbBandwidth : CUbFilterII
{
	public delegate void BandwidthEventHandler(int ub, int bw);
    
	private BandwidthEventHandler BWEvent;
	private int m_bw;

	public CFrameUbBandwidth(int ub) : base(ub, "Bandwidth", 0x81, 2, 3)
	{
		this.Support[OS.OS_LINUX] = 0x0000000FU;
		this.Support[OS.OS_WINDOWS_PDA] = 0x00000001U;
		this.m_flag = 0x00000800;
	}

	public event BandwidthEventHandler BW
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			this.BWEvent = (BandwidthEventHandler)Delegate.Combine(this.BWEvent, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			this.BWEvent = (BandwidthEventHandler)Delegate.Remove(this.BWEvent, value);
		}
	}

	protected void raise_BW(int value0, int value1)
	{
		BandwidthEventHandler handler;
		handler = this.BWEvent;
		if(handler != null)
		{
			handler(value0, value1);
		}
	}

	[Category("Response")]
	public int Bandwidth
	{
		get
		{
			return this.m_bw;
		}
	}

	public override string ToString()
	{
		return "[SKY] " + base.ToString() + " (" + this.UB.ToString() + ")";
	}

	protected override int check_answer(byte[] answer)
	{
		this.m_bw = 0;
		int num = base.check_answer(answer);
		// The reply counts only if byte 0 is 132 and the top five bits of byte 1, the user band,
		// match the request.
		if(num == 0 && answer[0] == 132 && ((this.m_frame.send[1] ^ answer[1]) & 0xF8) == 0)
		{
			this.m_bw = (int)answer[2];
		}
		int bw = this.m_bw;
		BandwidthEventHandler handler;
		handler = this.BWEvent;
		if(handler != null)
		{
			handler((int)this.UB, bw);
		}
		return num;
	}
}
