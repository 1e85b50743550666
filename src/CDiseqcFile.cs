/*
 * Turns text lines of space-separated two-digit hex tokens into byte arrays, one line at a time,
 * and can scan the same file for a line carrying FW and DB version tokens. readLine skips lines
 * that yield no tokens and hands the first non-empty one to the array parse. That parse converts
 * each token with the single-token parse. getVersionInfo reads through the same reader and closes
 * it on every path, so it consumes the file.
 */
using System;

public class CDiseqcFile : CTxtFile
{
    public CDiseqcFile(string fileName)
		: base(fileName)
	{
	}	

    public static byte[] parse(string[] split, int offset)
	{
		if (split != null)
		{
			int splitLen = split.Length;
			// An offset equal to the token count gives an empty array. Any token that fails to
			// convert makes the whole result null.
			if (offset <= splitLen)
			{
				byte[] data1 = new byte[splitLen - offset];
				int index2 = 0;
				for (int index1 = offset; index1 < split.Length; ++index1, ++index2)
				{
					byte data2 = 0;
					if (!parse(split[index1], ref data2))
						return null;
					data1[index2] = data2;
				}
				return data1;
			}
		}
		return null;
    }	

    /// <summary>
    /// Accepts exactly two hex digits in either case and builds the byte high nibble first. For
    /// example, "3c" gives 3, then 3 &lt;&lt; 4 | 12 = 60.
    /// </summary>
    public static bool parse(string str, ref byte val)
    {
        if (str.Length != 2)
            return false;
        val = 0;
        for (int index = 0; index < 2; ++index)
        {
            char ch = str[index];
            if (ch >= '0' && ch <= '9')
                val = (byte)((uint)val << 4 | (uint)ch - 48U);
            else if (ch >= 'A' && ch <= 'F')
                val = (byte)((uint)val << 4 | (uint)ch - 55U);
            else if (ch >= 'a' && ch <= 'f')
                val = (byte)((uint)val << 4 | (uint)ch - 87U);
            else
                return false;
        }
        return true;
    }

    public override byte[] readLine()
	{
		if (m_sr == null)
			return null;
		string[] spl;
		do
		{
			spl = CStringConverter.splitSpace(m_sr.ReadLine());
			if (spl != null)
			{
				if (spl.Length == 0)
					spl = null;
				if (spl != null)
					break;
			}
		}
		while (m_sr.Peek() >= 0);

		// Reaching the end with only blank lines leaves spl null, so the result is null.
		return parse(spl, 0);
    }
    
    public class VersionInfo
    {
        public string databaseVersion;

        public string firmwareVersion;

        public uint firmware; 

        public uint database;
    }

    public bool getVersionInfo(VersionInfo vi)
	{
		if (vi != null)
		{
			System.IO.StreamReader sr = m_sr;
			if (sr != null && sr.EndOfStream == false)
			{				
				string[] spl = null;
				bool found = false;
				do
				{
					// A match needs at least four tokens with "FW" as the second one.
					spl = CStringConverter.splitXmlSpace(m_sr.ReadLine());
					if (spl != null && spl.Length > 3)
						if (spl[1] == "FW")
						{
							found = true;
							break;
						}
				}
				while (m_sr.EndOfStream == false);

				if (found)
				{
					m_sr.Close();

					vi.firmware = 0;
					vi.database = 0;

					// Token 2 is the firmware version, with commas turned into dots before
					// conversion. Tokens 4 and 5 supply the database version only when there are
					// at least six tokens and token 4 is "DB". Otherwise databaseVersion keeps its
					// old value.
					vi.firmwareVersion = spl[2];
					string versionStr = vi.firmwareVersion.Replace(',', '.');
					vi.firmwareVersion = versionStr;
					vi.firmware = (uint)Module1.versionStrToInt(versionStr);

					if (spl.Length > 5)
						if (spl[4] == "DB")
						{
							vi.databaseVersion = spl[5];
							versionStr = vi.databaseVersion.Replace(',', '.');
							vi.databaseVersion = versionStr;
							int val = Module1.versionStrToInt(versionStr);
							vi.database = (uint)val;
							// A database version that converts to 0 is reported as an empty
							// string.
							if (val == 0)
								vi.databaseVersion = "";
						}

					return true;
				}
			}
		}

		if (m_sr != null)
			m_sr.Close();

		return false;
	}
}
