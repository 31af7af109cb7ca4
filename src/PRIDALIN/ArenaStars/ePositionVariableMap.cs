/*
 * Position slots: This 0, X, Y and Z at 1–3, Angle 4, Normal 5.
 */
namespace PRIDALIN.ArenaStars
{
	public enum ePositionVariableMap
	{
		This = 0,
		X = 1,
		Y = 2,
		Z = 3,
		Angle = 4,
		Normal = 5,
	}
}
