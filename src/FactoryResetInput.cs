/// <summary>
/// Ten factory-reset input choices stored as ushort, numbered 0 to 9 in order.
/// </summary>
public enum FactoryResetInput : ushort
{
    DB0_Quattro_Default,
    DB0_Quattro_A,
    DB0_Quattro_B,
    DB0_Quattro_C,
    DB0_Quattro_D,
    DB1_Wideband_Default,
    DB1_Wideband_AB,
    DB1_Wideband_CD,
    DB2,
    DB3
}
