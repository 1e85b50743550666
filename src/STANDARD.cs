/// <summary>
/// Values start at 1, so 0 is not a member.
/// </summary>
public enum STANDARD : byte
{
    EN50607 = 1,
    EN50494 = 2,
    EN50XXX = 3
}
