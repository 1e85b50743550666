/// <summary>
/// File reader contract with position, length, read, readLine and close.
/// </summary>
public interface IFile
{
    int Position { get; }
    int Length { get; }
    byte[] read();
    byte[] readLine();
    void close();
}
