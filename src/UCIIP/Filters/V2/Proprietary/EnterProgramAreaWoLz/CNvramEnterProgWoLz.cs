/*
 * Enter-program-area LZ write command, mode 5, one of the two modes for which getOffset reports
 * the offset. fromArray returns a probed frame or null.
 */
using UCIIP.Devices;

namespace UCIIP.Filters.V2.Proprietary.EnterProgramAreaWoLz
{
	internal class CNvramEnterProgWoLz : CNvramEnter
	{
		public static new CNvramEnterProgWoLz fromArray(byte[] data)
		{
			var frame = new CNvramEnterProgWoLz(0);
			return frame.probe(data, 2, 1) ? frame : null;
		}

		protected const string NAME = "[Proprietary] Enter Program Area (Write LZ)";

		public CNvramEnterProgWoLz(int offset)
			: base("Enter Program Area (Write LZ)", 5, offset)
		{
			Support[OS.OS_89_128K] = 20;
		}
	}
}
