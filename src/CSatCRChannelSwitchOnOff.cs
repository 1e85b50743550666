/*
 * Frame with command 0xC3 whose Switch property maps bit 2 of byte 1 to on or off, leaving the
 * user-band bits untouched.
 */
using System.ComponentModel;

class CSatCRChannelSwitchOnOff : CSatCRFrame
{
	public CSatCRChannelSwitchOnOff() : base("SatCRChannelSwitchOnOff", 0xC3)
	{
	}

	[Category("Properties")]
	public SWITCH Switch
	{
		get
		{
			return (this.m_frame.send[1] & 0x04) != 0 ? SWITCH.ON : SWITCH.OFF;
		}
		set
		{
			int index;
			byte[] send;
			index = this.m_frame.send[1] & 0xFB;
			if(value == SWITCH.ON)
			{
				index |= 0x04;
			}
			send = this.m_frame.send;
			send[1] = (byte)index;
		}
	}
}
