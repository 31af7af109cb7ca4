/*
 * Particle system kinds, from None at 0 through PoisonSkulls at 6.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eParticleSystemType
	{
		None = 0,
		Buff = 1,
		SteamBath = 2,
		WyrmDust = 3,
		Fire = 4,
		StunStars = 5,
		PoisonSkulls = 6,
	}
}
