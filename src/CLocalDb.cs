/*
 * Stores an array of DB_Ref_Entry in a file with BinaryFormatter and reads it back; the
 * constructor fixes a default file that the parameterless load and the one-argument save use. When
 * nothing can be read, load falls back to a built-in two-entry table.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

internal class CLocalDb
{
	private string m_filename;
	private DB_Ref_Entry[] m_db;

	public CLocalDb(string filename)
	{
		m_filename = filename;
	}

	public DB_Ref_Entry[] load()
	{
		DB_Ref_Entry[] db = load(m_filename);
		// A null result covers a null filename, a missing file or a stream that fails to
		// deserialize; the fallback is then Empty followed by Astra.
		if (db != null) return db;

		DB_Ref_Entry[] db_internal = new DB_Ref_Entry[2];
		db_internal[0] = DB_Ref_Entry.Empty();
		db_internal[1] = DB_Ref_Entry.Astra();
		return db_internal;
	}

	public DB_Ref_Entry[] load(string filename)
	{
		DB_Ref_Entry[] db = null;
		if (filename == null) return db;

		{
			IFormatter formatter = new BinaryFormatter();
			Stream stream = null;
			// Only FileNotFoundException and SerializationException are caught, leaving db null;
			// other exceptions reach the caller after finally closes the stream.
			try
			{
				stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
				db = (DB_Ref_Entry[])formatter.Deserialize(stream);
			}
			catch (FileNotFoundException e)
			{
				Console.WriteLine("FileNotFoundException " + e.ToString());
			}
			catch (SerializationException e)
			{
				Console.WriteLine("SerializationException " + e.ToString());
			}
			finally
			{
				if (stream != null) stream.Close();
			}
		}
		return db;
	}

	public void save(DB_Ref_Entry[] entries)
	{
		save(m_filename, entries);
	}

	public void save(string filename, DB_Ref_Entry[] entries)
	{
		IFormatter formatter = new BinaryFormatter();
		// The entries are serialized before the file is opened, so a failure leaves it as it was.
		MemoryStream stream = new MemoryStream();
		try
		{
			formatter.Serialize(stream, entries);
			File.WriteAllBytes(filename, stream.ToArray());
		}
		catch (SerializationException e)
		{
			Console.WriteLine("SerializationException " + e.ToString());
			Module1.showError("The database could not be saved");
		}
		stream.Close();
	}
}
