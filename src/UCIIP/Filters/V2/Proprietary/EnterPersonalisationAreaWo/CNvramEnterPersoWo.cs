/*
 * Enter-personalisation-area write command, mode 0, with per-OS Support values. fromArray probes a
 * zero-offset frame and returns it or null.
 */
using UCIIP.Devices;

namespace UCIIP.Filters.V2.Proprietary.EnterPersonalisationAreaWo
{
	internal class CNvramEnterPersoWo : CNvramEnter
	{
		public static new CNvramEnterPersoWo fromArray(byte[] data)
		{
			CNvramEnterPersoWo c = new CNvramEnterPersoWo(0);
			return c.probe(data, 2, 1) ? c : null;
		}

		public CNvramEnterPersoWo(int offset)
			: base("Enter Personalisation Area (Write)", 0, offset)
		{
			Support[OS.OS_89] = 9;
			Support[OS.OS_89_USB] = 1;
			Support[OS.OS_89_128K] = 0xA0000;
		}
	}
}
