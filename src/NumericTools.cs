using System;
using System.Windows.Forms;

/// <summary>
/// Puts a value into a NumericUpDown within its range, so values read from a device never throw.
/// </summary>
public static class NumericTools
{
    public static void setValue(NumericUpDown control, decimal value)
    {
        control.Value = Math.Max(control.Minimum, Math.Min(control.Maximum, value));
    }

    public static void Set(this NumericUpDown control, decimal value)
    {
        setValue(control, value);
    }
}
