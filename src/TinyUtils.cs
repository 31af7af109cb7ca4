using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Small helpers shared across the game: data files on disk and display strings.
/// </summary>
public static class TinyUtils
{
	/// <summary>
	/// Writes the object as encrypted XML, replacing any file at the path.
	/// </summary>
	public static void SaveDataFile<T>(string path, T data)
	{
		TinyXML.SaveXMLAs<T>(data, path, true);
	}

	/// <summary>
	/// Reads an object written by SaveDataFile. The file stays encrypted on disk. A missing or
	/// unreadable file gives null, with an error logged when logErrors is set.
	/// </summary>
	public static T LoadDataFile<T>(string path, bool logErrors = true) where T : class, new()
	{
		if (!File.Exists(path))
			return null;

		try
		{
			T data = TinyXML.LoadXMLAs<T>(path, true);
			TinyXML.EncryptXML(path);
			return data;
		}
		catch (Exception e)
		{
			if (logErrors)
				Debug.LogError("Could not read data file " + path + ": " + e.Message);
			return null;
		}
	}

	/// <summary>
	/// "id (name)", the way definitions describe themselves in logs and tools; just the id
	/// without a name.
	/// </summary>
	public static string ToStringIdName(int id, string name)
	{
		if (string.IsNullOrEmpty(name))
			return id.ToString();
		return id + " (" + name + ")";
	}
}
