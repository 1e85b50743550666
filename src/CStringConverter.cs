/*
 * Static helpers that turn version numbers, raw bytes and native ASCII buffers into display
 * strings, and split text lines on spaces, semicolons, equals signs or commas. The version
 * overloads split an integer into big-endian bytes and join their decimal values with a separator.
 * Null arrays give an empty string, while the hex and join helpers give null when nothing is
 * appended.
 */
using System; // Exception
using System.Runtime.InteropServices; // Marshall

// Represents a string converter.
public class CStringConverter {
	/// <summary>
	/// Needs at least one byte, since the first one seeds the result; {1, 2, 3} with '.' gives
	/// "1.2.3".
	/// </summary>
	public static string firmware(byte[] version, char sep) {
		if(version == null) return "";
		
		// Convert version to string.
		string result = version[0].ToString();
		for(int i = 1; i < version.Length; i++) {
			result += sep + version[i].ToString();
		}
		return result;
	}
	
	public static string firmware(uint version, char sep) {
		// Initialize.
		byte[] data = new byte[4];
					
		data[0] = (byte)(version >> 24);
		data[1] = (byte)(version >> 16);
		data[2] = (byte)(version >> 8);
		data[3] = (byte)(version >> 0);

		// Retrieve version string.
		return firmware(data, sep);
	}
			
	/// <summary>
	/// 0x0102 gives "1.2", and zero gives "0.0".
	/// </summary>
	public static string firmware(ushort version, char sep) {
		// Initialize.
		byte[] data = new byte[2];
		
		data[0] = (byte)(version >> 8);
		data[1] = (byte)(version >> 0);
		
		// Retrieve version string.
		return firmware(data, sep);
	}

	public static unsafe string @string(sbyte* @string, int size) {
		// Initialize.
		var decoder = new System.Text.ASCIIEncoding();

		// Retrieve string.
		return new string(@string, 0, size, decoder);
	}

	/// <summary>
	/// The pointer must be non-null and point to zero-terminated bytes; the length counts up to,
	/// but not including, the first zero.
	/// </summary>
	public static unsafe string @string(sbyte* @string) {
		// Initialize.
		var decoder = new System.Text.ASCIIEncoding();
		sbyte* ptr = @string;

		// Retrieve string length.
		if(*@string != 0) do ptr++; while(*ptr != 0);
		int size = (int)(ptr - @string);

		// Retrieve string.
		return new string(@string, 0, size, decoder);
	}

	public static string ToAscii(byte[] data) {
		if(data == null) return "";

		// Initialize.
		int size = data.Length;
		char[] chars = new char[size];

		// Convert to ascii.
		for(int i = 0; i < size; i++) {
			byte code = data[i];

			// A zero byte sets size to its index, which also ends the loop, so {0x41, 0x42, 0,
			// 0x43} gives "AB".
			if(code != 0) chars[i] = (char)code; else size = i;
		}

		// Convert to string.
		return new string(chars, 0, size);
	}

	public static string ToHex(byte[] data) {
		if(data == null) return "";

		// Convert to hex.
		return ToHex(data, data.Length);
	}

	public static string ToHex(byte[] data, int size) {
		if(data == null) return "";

		// Validate parameter.
		int length = data.Length;
		// Clamps size to the array length; each byte becomes two uppercase hex digits and a space,
		// so {0x0A, 0xFF} gives "0A FF ".
		size = (length >= size) ? size : length;

		// Convert to hex.
		string hex = null;
		// With an empty array or a size of zero or less the loop never runs and null is returned,
		// not an empty string.
		for(int i = 0; i < size; i++) {
			byte code = data[i];
			hex += (code).ToString("X2") + " ";
		}

		return hex;
	}

	/// <summary>
	/// No bounds check: exactly size bytes are read from the pointer.
	/// </summary>
	public static unsafe string ToHex(byte* data, int size) {
		if(data == null) return "";

		// Convert to hex.
		string hex = null;
		for(int i = 0; i < size; i++) {
			byte code = data[i];
			hex += (code).ToString("X2") + " ";
		}

		return hex;
	}

	/// <summary>
	/// Everything from the first ';' on is dropped before splitting, so "a  b ;c" gives ["a", "b"].
	/// </summary>
	public static string[] splitSpace(string str) {
		if(str == null) return null;

		// Strip comments and split by space.
		return str.Split(';')[0].Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
	}

	public static string[] splitXmlSpace(string str) {
		if(str == null) return null;

		// Replace non-breaking spaces and split by space.
		str = str.Replace("&nbsp;", " ");
		return str.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
	}

	/// <summary>
	/// Empty pieces are removed, so "a==b;x" gives ["a", "b"].
	/// </summary>
	public static string[] splitAssign(string str) {
		if(str == null) return null;

		// Strip comments and split by assignment.
		return str.Split(';')[0].Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
	}

	public static string[] splitComma(string str) {
		if(str == null) return null;

		// Split by comma.
		return str.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
	}

	public static string ToName(sbyte[] data) {
		// Convert to name string.
		string name = "";
		if(data != null) for(int i = 0; i < data.Length; i++) {
			sbyte character = data[i];
			// Stops at the first zero; each sbyte is cast straight to a char.
			if(character == (char)0) break;
			name += ((char)character).ToString();
		}

		return name;
	}
	public static string JoinDoubles(double[] data) {
		if (data == null) return "";

		// Join values.
		return JoinDoubles(data, data.Length);
	}
	public static string JoinUInts(uint[] data) {
		if (data == null) return "";

		// Join values.
		return JoinUInts(data, data.Length);
	}
	/// <summary>
	/// Values use current-culture formatting, each followed by a space; nothing to join returns
	/// null.
	/// </summary>
	public static string JoinDoubles(double[] data, int size) {
		if (data == null) return "";

		// Validate parameter.
		int length = data.Length;
		size = (length >= size) ? size : length;

		// Join values.
		string hex = null;
		for (int i = 0; i < size; i++) {
			double code = data[i];
			hex +=  code.ToString() + " ";
		}

		return hex;
	}
	public static string JoinUInts(uint[] data, int size) {
		if (data == null) return "";

		// Validate parameter.
		int length = data.Length;
		size = (length >= size) ? size : length;

		// Join values.
		string hex = null;
		for (int i = 0; i < size; i++) {
			uint code = data[i];
			hex += code.ToString() + " ";
		}

		return hex;
	}
}
