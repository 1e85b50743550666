/*
 * Holds the same Configure fields shifted two bytes into a 10-byte frame; fromArray returns a
 * probed frame or null.
 */
namespace UCIIP.Devices
{
	public class CFrameDlnbConfigLong : CFrameDlnbConfig
	{
		public static new CFrameDlnbConfigLong fromArray(byte[] data)
		{
			var frame = new CFrameDlnbConfigLong();

			if (frame.probe(data, 1, 5))
				return frame;

			return null;
		}

		public CFrameDlnbConfigLong()
			: base(2, 10)
		{
		}
	}
}
