/// <summary>
/// Builds a byte buffer of tagged fields, each written as a type byte, a length byte and then the
/// serialized value.
/// </summary>
public class CSerializer
{
    private static byte FIELD_UNSIGNED_INT = 0;
    private static byte FIELD_STRING = 1;

    private CByteArray mData;

    public CSerializer()
    {
        mData = new CByteArray(0);
    }

    public static implicit operator byte[](CSerializer data)
    {
        return (byte[])data.mData;
    }

    public void put(string data)
    {
        mData.PushBack(FIELD_STRING);
        // Only the low byte of the string's character count is stored.
        mData.PushBack((byte)data.Length);
        mData.PushBack(CSerialize.serialize(data));
    }

    public void put(uint data)
    {
        mData.PushBack(FIELD_UNSIGNED_INT);
        mData.PushBack((byte)4); // uint32
        mData.PushBack(CSerialize.serialize(data));
    }

    /// <summary>
    /// Adds raw bytes with no tag or length prefix.
    /// </summary>
    public void append(byte[] data)
    {
        mData.PushBack(data);
    }
}
