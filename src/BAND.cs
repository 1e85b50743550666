/// <summary>
/// Names one of two bands in a byte: LOW is 0 and HIGH is 1.
/// </summary>
public enum BAND : byte
{
    LOW,
    HIGH
}
