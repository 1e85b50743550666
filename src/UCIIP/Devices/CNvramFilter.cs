/*
 * Base for proprietary commands: prefixes the name, sets flag 0x400, turns toggle off and puts the
 * sub-command in send byte 1.
 */
namespace UCIIP.Devices
{
	public class CNvramFilter : CUnicableII
	{
		protected CNvramFilter(string name, byte cmd, byte sub, int sendMax, int rcvMax)
			: base("[Proprietary] " + name, cmd, sendMax, rcvMax)
		{
			m_flag = 0x400;
			m_frame.toggle = false;
			m_frame.send[1] = sub;
		}

		protected static int MAX_FRAME_LENGTH = 32;
	}
}
