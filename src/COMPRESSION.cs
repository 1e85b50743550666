/// <summary>
/// Packing of a configuration write. CWAES packs with RLE where that makes the data shorter and
/// writes it plain otherwise.
/// </summary>
public enum COMPRESSION
{
    NONE,
    RLE,
    CWAES
}
