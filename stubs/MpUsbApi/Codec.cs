// Stand-in helpers: the packing the emulated device applies to data it receives and sends.
using System.Collections.Generic;

namespace MpUsbApi
{
    /// <summary>
    /// Run-length packing of configuration writes: a byte that comes twice in a row is followed
    /// by the count of its further repeats (0..255); after a count the run byte may start a new
    /// pair.
    /// </summary>
    public static class Rle
    {
        public static byte[] Decode(byte[] data)
        {
            var output = new List<byte>();
            int previous = -1;
            for (int i = 0; i < data.Length; i++)
            {
                byte b = data[i];
                output.Add(b);
                if (i + 1 == data.Length) break;
                if (b == previous)
                {
                    int count = data[++i];
                    for (int k = 0; k < count; k++) output.Add(b);
                }
                else previous = b;
            }
            return output.ToArray();
        }
    }

    /// <summary>
    /// LZ packing of flash writes and of the data the device sends back in compressed reads:
    /// a 4-byte prefix (packed length, then unpacked length, both 16-bit big-endian), then groups
    /// of a flag byte and 8 items, flag bit i set for a literal byte, clear for a 2-byte match
    /// (offset-1 in 12 bits, length-3 in the low 4 bits).
    /// </summary>
    public static class Lz
    {
        public static byte[] Encode(byte[] data)
        {
            var body = new List<byte>();
            int pos = 0;
            while (pos < data.Length)
            {
                int flagAt = body.Count;
                body.Add(0);
                for (int bit = 0; bit < 8 && pos < data.Length; bit++)
                {
                    int bestLength = 0, bestOffset = 0;
                    for (int start = System.Math.Max(0, pos - 4096); start < pos; start++)
                    {
                        int length = 0;
                        while (length < 18 && pos + length < data.Length && data[start + length] == data[pos + length]) length++;
                        if (length > bestLength) { bestLength = length; bestOffset = pos - start; }
                    }
                    if (bestLength >= 3)
                    {
                        int o = bestOffset - 1;
                        body.Add((byte)(o >> 4));
                        body.Add((byte)((o << 4) | (bestLength - 3)));
                        pos += bestLength;
                    }
                    else
                    {
                        body[flagAt] |= (byte)(1 << bit);
                        body.Add(data[pos++]);
                    }
                }
            }
            var packed = new List<byte> { (byte)(body.Count >> 8), (byte)body.Count, (byte)(data.Length >> 8), (byte)data.Length };
            packed.AddRange(body);
            return packed.ToArray();
        }

        public static byte[] Decode(byte[] packed)
        {
            if (packed.Length < 4) return null;
            int size = (packed[0] << 8) | packed[1], length = (packed[2] << 8) | packed[3];
            if (packed.Length < size + 4) return null;
            var output = new List<byte>();
            int i = 4, end = 4 + size;
            while (i < end && output.Count < length)
            {
                byte flags = packed[i++];
                for (int bit = 0; bit < 8 && i < end && output.Count < length; bit++)
                {
                    if ((flags & (1 << bit)) != 0) { output.Add(packed[i++]); continue; }
                    if (i + 1 >= end) return null;
                    int offset = ((packed[i] << 4) | (packed[i + 1] >> 4)) + 1, n = (packed[i + 1] & 0x0F) + 3;
                    i += 2;
                    if (offset > output.Count) return null;
                    for (int k = 0; k < n; k++) output.Add(output[output.Count - offset]);
                }
            }
            return output.Count == length ? output.ToArray() : null;
        }
    }
}
