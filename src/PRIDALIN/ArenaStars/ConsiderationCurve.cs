/*
 * Five curve shapes, implicitly numbered 0 to 4 in declared order.
 */
namespace PRIDALIN.ArenaStars
{
	public enum ConsiderationCurve
	{
		Linear,
		Quadratic,
		Sigmoid,
		Binary,
		BinaryNot
	}
}
