/// <summary>
/// The build's version, as the loading screen and support mail show it.
/// </summary>
public static class BuildSettings
{
	/// <summary>
	/// The client version the game sends to its servers.
	/// </summary>
	public const string VersionString = "0.9.2";
}
