/// <summary>
/// String helpers.
/// </summary>
public static class TinyStringExtensions
{
	/// <summary>
	/// string.Format with the string as the format: "Id: {0}".Formatted(5).
	/// </summary>
	public static string Formatted(this string format, params object[] args)
	{
		return string.Format(format, args);
	}

	public static bool IsNullOrEmpty(this string s)
	{
		return string.IsNullOrEmpty(s);
	}
}
