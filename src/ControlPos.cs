using System.Drawing;

/// <summary>
/// Pairs a control's location and size in one value.
/// </summary>
public struct ControlPos
{
    public Point Location;
    public Size Size;
}
