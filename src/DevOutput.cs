/// <summary>
/// Pairs an output's integer mask with its Legacy flag.
/// </summary>
public class DevOutput {
    public int Mask;
    public bool Legacy;

    public DevOutput(int mask, bool legacy) {
        Mask = mask;
        Legacy = legacy;      
    }
}
