/*
 * Level-up bonus kinds 1 to 6; None is 0 and Count is 7.
 */
namespace PRIDALIN.ArenaStars
{
	public enum ePlayerLevelUpgradeType
	{
		None = 0,
		HeroPowerBonus = 1,
		HeroHPBonus = 2,
		HeroSpeedBonus = 3,
		EngineHPBonus = 4,
		TroopHPBonus = 5,
		TroopPowerBonus = 6,
		Count = 7
	}
}
