/*
 * Enter-personalisation-area RLE write command, mode 4, with Support set for two OS keys.
 * fromArray returns a probed zero-offset frame or null.
 */
using UCIIP.Devices;

namespace UCIIP.Filters.V2.Proprietary.EnterPersonalisationAreaWoRle
{
	internal class CNvramEnterPersoWoRle : CNvramEnter
	{
		public static new CNvramEnterPersoWoRle fromArray(byte[] data)
		{
			CNvramEnterPersoWoRle c = new CNvramEnterPersoWoRle(0);
			return c.probe(data, 2, 1) ? c : null;
		}

		public CNvramEnterPersoWoRle(int offset)
			: base("Enter Personalisation Area (Write RLE)", 4, offset)
		{
			Support[OS.OS_89] = 9;
			Support[OS.OS_89_USB] = 1;
		}
	}
}
