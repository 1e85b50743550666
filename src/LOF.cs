/// <summary>
/// Pairs two ushort values named low and hi in one struct.
/// </summary>
internal struct LOF
{
    public ushort low;
    public ushort hi;
}
