/*
 * Queries a user band's frequency with command 0x7D and decodes the 11-bit reply word into
 * Frequency. After every answer it fires Freq with the user band and the value, which is 0 on
 * failure. check_answer returns the base error, -3 when the reply's user band differs from the
 * request, or 0.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

class CFrameUbFreq : CUbFilterII
{
	public delegate void FrequencyEventHandler(int ub, int frequency);
    
	private FrequencyEventHandler FreqEvent;
	private int m_frequency;

	public static CFrameUbFreq fromArray(byte[] data)
	{
		CFrameUbFreq frame = new CFrameUbFreq(0);
		if(frame.probe(data, 1, 1))
		{
			return frame;
		}
		return null;
	}

	public CFrameUbFreq(int ub) : base(ub, "Frequency", 0x7D, 2, 3)
	{
	}

	public event FrequencyEventHandler Freq
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			this.FreqEvent = (FrequencyEventHandler)Delegate.Combine(this.FreqEvent, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			this.FreqEvent = (FrequencyEventHandler)Delegate.Remove(this.FreqEvent, value);
		}
	}

	protected void raise_Freq(int value0, int value1)
	{
		FrequencyEventHandler handler;
		handler = this.FreqEvent;
		if(handler != null)
		{
			handler(value0, value1);
		}
	}

	[Category("Response")]
	public int Frequency
	{
		get
		{
			return this.m_frequency;
		}
	}

	protected override int check_answer(byte[] answer)
	{
		int result;
		int num;
		this.m_frequency = 0;
		int e = base.check_answer(answer);
		if(e != 0)
		{
			result = e;
		}
		else
		{
			result = 0;
			byte b = answer[1];
			if(((this.m_frame.send[1] ^ b) & 0xF8) != 0)
			{
				result = -3;
			}
			else
			{
				if((this.m_flag & 0x00002000U) == 0U)
				{
					// Word plus 100 ranges from 100 to 2147; results under 203 wrap by 2048, so
					// word 50 gives 150 and then 2198, while word 300 gives 400.
					int m_frequency = ((b & 0x07) << 8 | answer[2]) + 100;
					this.m_frequency = m_frequency;
					if(m_frequency < 203)
					{
						this.m_frequency = m_frequency + 2048;
					}
				}
			}
		}
		// With flag 0x2000 set, a -3 user-band mismatch is turned into success and the word is
		// offset by 300 instead, with no wrap.
		if((this.m_flag & 0x00002000U) != 0U && (result == -3 || result == 0))
		{
			result = 0;
			this.m_frequency = (((answer[1] & 0x07) << 8) | answer[2]) + 300;
		}
		num = this.m_frequency;
		FrequencyEventHandler handler;
		handler = this.FreqEvent;
		if(handler != null)
		{
			handler((int)this.UB, num);
		}
		return result;
	}
}
