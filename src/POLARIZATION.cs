/// <summary>
/// Byte enum in which VERTICAL is 0 and HORIZONTAL is 2, leaving 1 unnamed.
/// </summary>
public enum POLARIZATION : byte
{
    VERTICAL,
    HORIZONTAL = 2
}
