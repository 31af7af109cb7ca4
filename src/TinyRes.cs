using UnityEngine;

/// <summary>
/// Loads the game's resources by path.
/// </summary>
public static class TinyRes
{
	public static T LoadRes<T>(string path) where T : Object
	{
		return Resources.Load<T>(path);
	}

	/// <summary>
	/// Every asset of type T under the path (for example all the JSON files of a folder).
	/// </summary>
	public static T[] LoadResAll<T>(string path) where T : Object
	{
		return Resources.LoadAll<T>(path);
	}
}
