using System;

/// <summary>
/// Serializes CRC32, Version, Name and File as four tagged fields in that order; Name and File must
/// not be null, since put(string) reads their Length.
/// </summary>
internal class Update
{
    public uint CRC32;
    public uint Version;
    public string Name;
    public string File;

    public byte[] serialize()
    {
        CSerializer serializer = new CSerializer();

        serializer.put(CRC32);
        serializer.put(Version);
        serializer.put(Name);
        serializer.put(File);

        return (byte[])serializer;
    }
}
