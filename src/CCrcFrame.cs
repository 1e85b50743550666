/*
 * Builds and checks command frames protected by an 8-bit additive checksum in the last byte. A
 * send frame holds the command in byte 0, its total length in byte 1, payload from byte 2 and the
 * checksum last. setDataLength and setDataBuffer rewrite that byte after each change, and
 * updateCrc does so for edits made directly to m_frame.send.
 */
using System;

public class CCrcFrame : CFilter
{
	public static bool check(byte[] data)
	{
		if(data != null)
		{
			int length = data.Length;
			if(length >= 2)
			{
				return data[data.Length-1] == checksum(data, length);
			}
		}
		return false;
	}

	/// <summary>
	/// Sums bytes 0 to count-2 with byte wraparound, skipping the checksum slot itself; 0xF0 + 0x20
	/// gives 0x10. A count of zero or below, or above the array length, gives 0.
	/// </summary>
	public static byte checksum(byte[] data, int count)
	{
		int i;
		byte crc = 0;

		if(count <= data.Length && count > 0)
		{
			for(i=0; i<count-1; i++)
			{
				crc += data[i];
			}
		}
		return crc;
	}

	public override string ToString()
	{
		uint flag = this.m_flag;
		if((flag & 0x00010000) != 0)
		{
			return "[Proprietary] " + base.ToString();
		}
		if((flag & 0x00020000) != 0)
		{
			return "[Sellador] " + base.ToString();
		}
		return base.ToString();
	}

	protected CCrcFrame(string name, byte cmd, int sendMax, int rcvMax) : base(name, sendMax+3, rcvMax)
	{
		this.m_flag |= 0x00000400;
		this.m_frame.send[0] = cmd;
		this.m_frame.send[1] = (byte)this.m_frame.send.Length;
		byte[] data;
		data = this.m_frame.send;
		data[data.Length-1] = checksum(data, data.Length);
	}

	protected CCrcFrame(string name, byte cmd, int rcvMax) : base(name, 4, rcvMax)
	{
		this.m_flag |= 0x00000400;
		this.m_frame.send[0] = cmd;
		byte[] data;
		data = this.m_frame.send;
		data[1] = (byte)data.Length;
		this.m_frame.send[2] = 90;
		data = this.m_frame.send;
		data[3] = checksum(data, data.Length);
	}

	protected int check_ack(byte[] answer)
	{
		if(answer != null && answer.Length == this.m_frame.receive && answer[0] == (byte)0xAE)
		{
			return 0;
		}
		return -1;
	}

	protected byte[] getDataBuffer(byte[] answer)
	{
		int i;
		byte[] res = new byte[answer.Length-3];
		for(i=0; i<res.Length; i++)
		{
			res[i] = answer[i+2];
		}
		return res;
	}

	protected void setDataLength(byte len)
	{
		byte[] data;
		data = this.m_frame.send;
		// Clears the old checksum before resizing so it is not left behind as a payload byte when
		// the frame grows.
		data[data.Length-1] = 0;
		Array.Resize<byte>(ref this.m_frame.send, len+3);
		data = this.m_frame.send;
		data[1] = (byte)data.Length;
		this.updateCrc();
	}

	protected void setDataBuffer(byte[] data)
	{
		int i;
		byte[] send;
		int length = this.m_frame.send.Length;
		if(data != null)
		{
			int length2 = data.Length;
			// Data too long for the frame is ignored, but the checksum is still refreshed.
			if(length2+3 <= length)
			{
				for(i=0; i<length2; i++)
				{
					send = this.m_frame.send;
					send[i+2] = data[i];
				}
			}
		}
		send = this.m_frame.send;
		send[length-1] = checksum(send, length);
	}

	protected void updateCrc()
	{
		int index;
		byte[] data;
		data = this.m_frame.send;
		index = data.Length;
		data[index-1] = checksum(data, index);
	}

	protected override int check_answer(byte[] answer)
	{
		int result;
		// Answers under four bytes give -1; a bad checksum gives ~0, which is also -1.
		if(answer != null && answer.Length > 3)
		{
			result = 0;
			if(!check(answer))
			{
				result = ~result;
			}
			return result;
		}
		return -1;
	}
}
