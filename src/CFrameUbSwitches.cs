/*
 * Queries a user band's switch state with command 0x7E and exposes reply byte 2 as Switch.
 * check_answer clears the value, runs the base checks and stores byte 2 only on success. It then
 * fires Switches with the user band and the value, so listeners get 0 after any failure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

class CFrameUbSwitches : CUbFilterII
{
	public delegate void SwitchesEventHandler(int ub, int switches);
    
	private SwitchesEventHandler SwitchesEvent;
	private int m_switch;

	public static CFrameUbSwitches fromArray(byte[] data)
	{
		CFrameUbSwitches frame = new CFrameUbSwitches(0);
		if(frame.probe(data, 1, 1))
		{
			return frame;
		}
		return null;
	}

	public CFrameUbSwitches(int ub) : base(ub, "Switches", 0x7E, 2, 3)
	{
	}

	/// <summary>
	/// Handlers are added and removed under a lock on this instance.
	/// </summary>
	public event SwitchesEventHandler Switches
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			this.SwitchesEvent = (SwitchesEventHandler)Delegate.Combine(this.SwitchesEvent, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			this.SwitchesEvent = (SwitchesEventHandler)Delegate.Remove(this.SwitchesEvent, value);
		}
	}

	protected void raise_Switches(int value0, int value1)
	{
		SwitchesEventHandler handler;
		handler = this.SwitchesEvent;
		if(handler != null)
		{
			handler(value0, value1);
		}
	}

	[Category("Response")]
	public int Switch
	{
		get
		{
			return this.m_switch;
		}
	}

	protected override int check_answer(byte[] answer)
	{
		int result;
		int num;
		this.m_switch = 0;
		int e = base.check_answer(answer);
		if(e != 0)
		{
			result = e;
		}
		else
		{
			result = 0;
			// Unlike the frequency query, the reply's user-band bits are not compared with the
			// request here.
			this.m_switch = (int)answer[2];
		}
		num = this.m_switch;
		SwitchesEventHandler handler;
		handler = this.SwitchesEvent;
		if(handler != null)
		{
			handler((int)this.UB, num);
		}
		return result;
	}
}
