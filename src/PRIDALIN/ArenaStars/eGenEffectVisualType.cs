/*
 * Effect visual kinds 1 to 3; None is 0 and Count is 4.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eGenEffectVisualType
	{
		None = 0,
		Spine = 1,
		AnimatedMesh = 2,
		Sprite = 3,
		Count = 4,
	}
}
