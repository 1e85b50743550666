/// <summary>
/// Bit 0 is EN50607 and bit 1 EN50494; 0 (INVALID) is neither.
/// </summary>
public enum STANDARD : byte
{
    INVALID = 0,
    EN50607 = 1,
    EN50494 = 2,
    EN50XXX = 3
}
