using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// Small helpers shared across the game: data files on disk and display strings.
/// </summary>
public static class TinyUtils
{
	/// <summary>
	/// Writes the object in binary form (TinyMiscExtensions.ToByteArray), replacing any file at
	/// the path. Every type in the object must be serializable.
	/// </summary>
	public static void SaveDataFile<T>(string path, T data)
	{
		File.WriteAllBytes(path, TinyMiscExtensions.ToByteArray(data));
	}

	/// <summary>
	/// Reads an object written by SaveDataFile. A missing or unreadable file gives null, with an
	/// error logged when logErrors is set.
	/// </summary>
	public static T LoadDataFile<T>(string path, bool logErrors = true) where T : class
	{
		if (!File.Exists(path))
			return null;

		try
		{
			using (FileStream stream = File.OpenRead(path))
			{
				return new BinaryFormatter().Deserialize(stream) as T;
			}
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
