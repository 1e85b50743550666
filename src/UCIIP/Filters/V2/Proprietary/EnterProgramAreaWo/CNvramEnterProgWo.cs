/*
 * Enter-program-area write command, mode 2, with per-OS Support values. fromArray probes a
 * zero-offset frame and returns it or null.
 */
using UCIIP.Devices;

namespace UCIIP.Filters.V2.Proprietary.EnterProgramAreaWo
{
	internal class CNvramEnterProgWo : CNvramEnter
	{
		public static new CNvramEnterProgWo fromArray(byte[] data)
		{
			var frame = new CNvramEnterProgWo(0);

			if (frame.probe(data, 2, 1))
				return frame;

			return null;
		}

		public CNvramEnterProgWo(int offset)
			: base("Enter Program Area (Write)", 2, offset)
		{
			Support[OS.OS_89] = 9;
			Support[OS.OS_89_USB] = 1;
			Support[OS.OS_89_128K] = 0xA0000;
		}
	}
}
