/// <summary>
/// Positions A to D as the byte values 0, 4, 8 and 12, spaced by four.
/// </summary>
public enum POSITION : byte
{
    A = 0,
    B = 4,
    C = 8,
    D = 12
}
