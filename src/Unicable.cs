/// <summary>
/// Running totals of a Sellador configuration upload (header, writes, footer), kept across the
/// frames of one file. The sums wrap at 16 bits like the header's checksum.
/// </summary>
internal static class Unicable
{
    public static int NvramMxlLength;
    public static ushort NvramMxlSum;
    public static ushort NvramMxlSum32;
}
