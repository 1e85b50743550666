/// <summary>
/// Base for frames sealed with a bitwise CRC-8 in their last byte; subclasses fill m_frame.send
/// after the command byte and call setCrc last, and check verifies received bytes the same way.
/// </summary>
public class CDlnbFrame : CFilter
{
	public static bool check(byte[] data)
	{
		if(data != null)
		{
			int length = data.Length;
			if(length >= 2)
			{
				return data[length-1] == crc8(data);
			}
		}
		return false;
	}

	/// <summary>
	/// Runs eight shift steps per byte over a 16-bit register, XORing 0x8380 whenever the top bit
	/// is set, and returns the high byte; the last array byte is left out as the CRC slot.
	/// </summary>
	public static byte crc8(byte[] data)
	{
		ushort crc = 0;
		int i;
		int len = data.Length-1;

		for(i=0; i<len; i++)
		{
			crc ^= (ushort)(data[i] << 8);
			if((crc & 0x8000) != 0)
			{
				crc ^= 0x8380;
			}
			crc <<= 1;
			if((crc & 0x8000) != 0)
			{
				crc ^= 0x8380;
			}
			crc <<= 1;
			if((crc & 0x8000) != 0)
			{
				crc ^= 0x8380;
			}
			crc <<= 1;
			if((crc & 0x8000) != 0)
			{
				crc ^= 0x8380;
			}
			crc <<= 1;
			if((crc & 0x8000) != 0)
			{
				crc ^= 0x8380;
			}
			crc <<= 1;
			if((crc & 0x8000) != 0)
			{
				crc ^= 0x8380;
			}
			crc <<= 1;
			if((crc & 0x8000) != 0)
			{
				crc ^= 0x8380;
			}
			crc <<= 1;
			if((crc & 0x8000) != 0)
			{
				crc ^= 0x8380;
			}
			crc <<= 1;
		}
		return (byte)(crc >> 8);
	}

	protected CDlnbFrame(string name, byte cmd, int sendMax) : base("[Dlnb] " + name, sendMax, 0)
	{
		this.m_flag = 0x00000020;
		this.m_frame.toggle = false;
		this.m_frame.send[0] = cmd;
		this.m_frame.sleep = 0;
	}

	protected void setCrc()
	{
		byte[] data = this.m_frame.send;
		data[data.Length-1] = crc8(this.m_frame.send);
	}
}
