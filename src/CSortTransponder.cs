using System;
using System.Collections;

/// <summary>
/// Compares DB_Ref_Transponder objects by a field chosen at construction and breaks ties by
/// Frequency; FREQUENCY mode compares Frequency alone. When either argument is null or not exactly
/// that type, the result is 0, so such an item counts as equal to everything.
/// </summary>
internal class CSortTransponder : IComparer
{
    public enum MODE
    {
        FREQUENCY,
        COUNTRY,
        PROVIDER,
        POLARIZATION,
        ROLL_OFF,
        SYMBOL_RATE,
    }

    private MODE m_mode;

    public CSortTransponder(MODE mode)
    {
        m_mode = mode;
    }

    int IComparer.Compare(Object x, Object y)
    {
        int v = 0;
        DB_Ref_Transponder trans_a = null;
        DB_Ref_Transponder trans_b = null;

        if (x != null)
        {
            // Exact type match, so a subclass is not compared.
            if (x.GetType() == typeof(DB_Ref_Transponder))
            {
                trans_a = (DB_Ref_Transponder)x;
            }
        }
        if (y != null)
        {
            if (y.GetType() == typeof(DB_Ref_Transponder))
            {
                trans_b = (DB_Ref_Transponder)y;
            }
        }

        if ((trans_a != null) && (trans_b != null))
        {
            switch (m_mode)
            {
                // No primary key here: v stays 0, so the frequency comparison below decides.
                case MODE.FREQUENCY:
                    break;
                case MODE.COUNTRY:
                    v = trans_a.Country.CompareTo(trans_b.Country);
                    break;
                case MODE.PROVIDER:
                    v = trans_a.Provider.CompareTo(trans_b.Provider);
                    break;
                case MODE.POLARIZATION:
                    v = trans_a.Polarization.CompareTo(trans_b.Polarization);
                    break;
                case MODE.ROLL_OFF:
                    v = trans_a.RollOff.CompareTo(trans_b.RollOff);
                    break;
                case MODE.SYMBOL_RATE:
                    v = trans_a.SymbolRate.CompareTo(trans_b.SymbolRate);
                    break;
                default:
                    break;
            }

            // Tie-break on equal primary fields, e.g. two transponders with the same Country are
            // ordered by Frequency.
            if (0 == v)
            {
                v = trans_a.Frequency.CompareTo(trans_b.Frequency);
            }
        }

        return v;
    }
}
