/*
 * Burst form of the mode 4 RLE write. It differs from the plain one only in its probe arguments
 * and in setting no Support values.
 */
using UCIIP.Devices;

namespace UCIIP.Filters.V2.Proprietary.EnterPersonalisationAreaWoRleBurst
{
	internal class CNvramEnterPersoWoRleBurst : CNvramEnter
	{
		public static new CNvramEnterPersoWoRleBurst fromArray(byte[] data)
		{
			var frame = new CNvramEnterPersoWoRleBurst(0);
			return frame.probe(data, 2, 0x11) ? frame : null;
		}

		public CNvramEnterPersoWoRleBurst(int offset)
			: base("Enter Personalisation Area (Write RLE Burst)", 4, offset)
		{
		}
	}
}
