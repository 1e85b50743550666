/// <summary>
/// Nonzero values are distinct powers of two, and UNKNOWN is 0.
/// </summary>
public enum OS : byte
{
    UNKNOWN = 0,
    SELLADOR = 1,
    MXLLORNEREX = 2,
    ENTROPIC = 4,
    BROADCOM = 8,

    // Other names of the same chips, as the frame tables and memory layouts use them; each is
    // the chip whose firmware numbers stand in its column.
    LINUX = SELLADOR, OS_WINDOWS = SELLADOR, UNICABLE = SELLADOR,
    LTE = ENTROPIC, OS_LINUX = ENTROPIC, OS_89 = ENTROPIC, ENT = ENTROPIC,
    WINDOWS = BROADCOM, OS_MAC = BROADCOM, OS_89_128K = BROADCOM, BCM = BROADCOM,
    LINUX2 = MXLLORNEREX, OS_WINDOWS_PDA = MXLLORNEREX, OS_89_USB = MXLLORNEREX, TWINTUNER = MXLLORNEREX, FSC = MXLLORNEREX
}

/// <summary>
/// Chip names of the Sellador frame tables, cast to OS.
/// </summary>
public enum OperatingSystemId : byte
{
    PIC12 = OS.SELLADOR,
    Proprietary = OS.MXLLORNEREX,
    PIC16 = OS.ENTROPIC,
    PIC18 = OS.BROADCOM
}
