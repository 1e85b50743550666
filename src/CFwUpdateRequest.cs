/// <summary>
/// A request of type PROGRAMMER_FW_UPDATE that carries the firmware bytes.
/// </summary>
internal class CFwUpdateRequest : CRequest
{
    public byte[] m_data;

    public CFwUpdateRequest(byte[] data) : base(TYPE.PROGRAMMER_FW_UPDATE)
    {
        m_data = data;
    }
}
