/// <summary>
/// Holds the two LO values, A and B, of one device input.
/// </summary>
public class DevInput {
    public LO LoA, LoB;
    
    public DevInput(LO lo, LO loB) {
        LoA = lo;
        LoB = loB;
    }
}
