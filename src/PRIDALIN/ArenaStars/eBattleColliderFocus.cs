/*
 * Collider dimensions: two radii at 0–1 and two angles at 2–3.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eBattleColliderFocus
	{
		Radius1 = 0,
		Radius2 = 1,
		Angle1 = 2,
		Angle2 = 3
	}
}
