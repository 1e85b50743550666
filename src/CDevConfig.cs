public class CDevConfig 
{
    public enum INPUT : uint
    {
        UNKNOWN = 0,
        QUATTRO_A = (1 << 0),
        QUATTRO_B = (1 << 1),
        /// <summary>
        /// Value 3 equals QUATTRO_A | QUATTRO_B, so C is not a separate bit and QUATTRO_ABCD is 7.
        /// </summary>
        QUATTRO_C = 3,
        QUATTRO_D = (1 << 2),
        QUATTRO_ABCD = (QUATTRO_A | QUATTRO_B | QUATTRO_C | QUATTRO_D),
        /// <summary>
        /// The wideband values overlap: WIDEBAND_C is the same as WIDEBAND_A | WIDEBAND_B, and
        /// WIDEBAND_AB, WIDEBAND_CD and WIDEBAND_D are single combinations of bits 4 to 6.
        /// </summary>
        WIDEBAND_AB = (1 << 6) | (1 << 4),
        WIDEBAND_CD = (1 << 6) | (1 << 5),
        WIDEBAND_A = (1 << 4),
        WIDEBAND_B = (1 << 5),
        WIDEBAND_C = (1 << 4) | (1 << 5),
        WIDEBAND_D = (1 << 6),
        WIDEBAND_ABCD = (1 << 6) | (1 << 5) | (1 << 4),

        // Names of the same inputs by the satellites on each half of the port map: four inputs
        // on one half are one quattro satellite, two per half a wideband pair.
        MONOGIC_A = QUATTRO_A, MONOGIC_B = QUATTRO_B, MONOGIC_C = QUATTRO_C, MONOGIC_D = QUATTRO_D,
        MONOGIC_AB = WIDEBAND_AB, MONOGIC_CD = WIDEBAND_CD,
        QUAD_A = WIDEBAND_A, QUAD_B = WIDEBAND_B, QUAD_C = WIDEBAND_C, QUAD_D = WIDEBAND_D,
    }

    public enum OUTPUT
    {
        INDEPENDENT, SHARED,
        /// <summary>Independent outputs as setOutput makes them: each band regrouped onto one port.</summary>
        INDEPENDENT_ALL = INDEPENDENT,
        /// <summary>Outputs shown one by one: an output without user bands shows its label.</summary>
        SINGLE = INDEPENDENT
    }

    public INPUT Input;
    public int[] InputMap;
    public CDevChannel.MODE Mode;
    public OUTPUT Output;
    public bool Chained;
    public bool SupportLegacy, SupportSky;
    public bool Legacy;
    public bool EnableRemap, Remap;
    public bool EnableDlnb, Dlnb;
    public readonly DLNB_Status DlnbStatus;

    /// <summary>
    /// Range check on the numeric value: 1 to 7 counts as four-band, so any combination of the low
    /// bits passes.
    /// </summary>
    public bool isQuattro()
    {
        return (Input >= INPUT.QUATTRO_A && Input <= INPUT.QUATTRO_ABCD);
    }

    public static bool isQuattro(INPUT Input)
    {
        return (Input >= INPUT.QUATTRO_A && Input <= INPUT.QUATTRO_ABCD);
    }

    /// <summary>
    /// Range 16 to 112 counts as wideband; it relies on every wideband value lying above all
    /// four-band values.
    /// </summary>
    public bool isWideBand()
    {
        return (Input >= INPUT.WIDEBAND_A && Input <= INPUT.WIDEBAND_ABCD);
    }

    public static bool isWideBand(INPUT Input)
    {
        return (Input >= INPUT.WIDEBAND_A && Input <= INPUT.WIDEBAND_ABCD);
    }

    public CDevConfig(int[] inmap)
    {
        InputMap = inmap;
        DlnbStatus = new DLNB_Status();
    }
}
