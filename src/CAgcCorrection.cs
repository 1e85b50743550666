/// <summary>
/// Converts AGC values per frequency between a decimal user form and an integer config form.
/// </summary>
public interface CAgcCorrection
{
    decimal getStep();
    decimal getPositiveTilt();
    decimal getNegativeTilt();
    bool hasAbsoluteValues();

    decimal getUsrValue(int agc, int frequency);
    int getCfgValue(decimal agc, int frequency);
}
