namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Battle script settings handed to a generated effect when a battle script creates it. No
	/// caller sets any yet.
	/// </summary>
	public class GenEffectScriptData
	{
	}
}
