/// <summary>
/// Nonzero values are distinct powers of two, and UNKNOWN is 0.
/// </summary>
public enum OS : byte
{
    UNKNOWN = 0,
    SELLADOR = 1,
    MXLLORNEREX = 2,
    ENTROPIC = 4,
    BROADCOM = 8
}
