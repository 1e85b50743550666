/// <summary>
/// Holds two LOF pairs, loA and loB.
/// </summary>
internal struct LOFs
{
    public LOF loA;
    public LOF loB;
}
