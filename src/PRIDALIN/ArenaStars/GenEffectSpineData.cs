namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Spine settings handed to a generated effect when it is created from a unit's skeleton
	/// event. No caller sets any yet.
	/// </summary>
	public class GenEffectSpineData
	{
	}
}
