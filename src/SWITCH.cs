/// <summary>
/// State of a SatCR user band; ON sets bit 2 of the frame.
/// </summary>
public enum SWITCH
{
    OFF,
    ON
}
