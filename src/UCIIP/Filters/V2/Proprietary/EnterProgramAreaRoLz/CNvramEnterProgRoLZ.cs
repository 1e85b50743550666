/*
 * Enter-program-area LZ read command, mode 6, with no fromArray parser.
 */
using UCIIP.Devices;

namespace UCIIP.Filters.V2.Proprietary.EnterProgramAreaRoLz
{
	internal class CNvramEnterProgRoLZ : CNvramEnter
	{
		public CNvramEnterProgRoLZ(int offset)
			: base("Enter Program Area (Read LZ)", 6, offset)
		{
		}
	}
}
