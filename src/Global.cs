using System;
using System.Collections.Generic;
using System.Windows.Forms;

/// <summary>
/// What a script run shares between its nodes: the variables of the current scope, the script's
/// folder, the programmer and the catalogue, and the user-band tables of the last "db load".
/// </summary>
public class Global
{
    public Dictionary<String, int> Dict;
    /// <summary>Folder of the top-level script, with a trailing separator.</summary>
    public String Path;
    public String File;
    public CPic Pic;
    public CVersion Version;
    public CVersion.Probe Probe;
    public DB_DEV_Config[] EN50494 = new DB_DEV_Config[CUnicableI.USERBAND];
    public DB_DEV_Config[] EN50607 = new DB_DEV_Config[CUnicableII.USERBAND];
    public Random Rand = new Random();
    /// <summary>Output on (log start/stop) and with a time prefix (log time).</summary>
    public bool Print = true;
    public bool Timestamp;
}
