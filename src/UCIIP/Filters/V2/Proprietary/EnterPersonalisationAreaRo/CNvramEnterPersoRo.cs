/*
 * Enter-personalisation-area read command, mode 1, with per-OS Support values. fromArray probes a
 * zero-offset frame and returns it or null.
 */
using UCIIP.Devices;

namespace UCIIP.Filters.V2.Proprietary.EnterPersonalisationAreaRo
{
	internal class CNvramEnterPersoRo : CNvramEnter
	{
		public static new CNvramEnterPersoRo fromArray(byte[] data)
		{
			var frame = new CNvramEnterPersoRo(0);

			if (frame.probe(data, 2, 1))
				return frame;

			return null;
		}

		public CNvramEnterPersoRo(int offset)
			: base("Enter Personalisation Area (Read)", 1, offset)
		{
			Support[OS.OS_89] = 7;
			Support[OS.OS_89_USB] = 1;
			Support[OS.OS_89_128K] = 0xA0000;
		}
	}
}
