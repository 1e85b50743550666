/// <summary>
/// Text output target with write, writeline, clear and disconnect operations.
/// </summary>
public interface CConsole
{
    void write(string str);
    void writeline(string str);
    void clear();
    void disconnect();
}
