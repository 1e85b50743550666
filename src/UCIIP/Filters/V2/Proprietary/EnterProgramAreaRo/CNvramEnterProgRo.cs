/*
 * Enter-program-area read command, mode 3, with Support set for two OS keys. fromArray returns a
 * probed zero-offset frame or null.
 */
using UCIIP.Devices;

namespace UCIIP.Filters.V2.Proprietary.EnterProgramAreaRo
{
	internal class CNvramEnterProgRo : CNvramEnter
	{
		public static new CNvramEnterProgRo fromArray(byte[] data)
		{
			var frame = new CNvramEnterProgRo(0);
			return frame.probe(data, 2, 1) ? frame : null;
		}

		public CNvramEnterProgRo(int offset)
			: base("Enter Program Area (Read)", 3, offset)
		{
			Support[OS.OS_89_128K] = 0x0F0000;
			Support[OS.OS_89_USB] = 1;
		}
	}
}
