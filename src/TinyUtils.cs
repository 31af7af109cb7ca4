using System;

/// <summary>
/// Small shared helpers of the Tiny framework.
/// </summary>
public static class TinyUtils
{
	/// <summary>
	/// The form definitions print themselves in: "12 (Name)", or just the id without a name.
	/// </summary>
	public static string ToStringIdName(int id, string niceName)
	{
		if (string.IsNullOrEmpty(niceName))
		{
			return id.ToString();
		}
		return id + " (" + niceName + ")";
	}
}
