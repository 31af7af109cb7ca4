/*
 * Script definition variables with explicit values 0 to 21 that follow declaration order; related
 * names aren't adjacent, so Value3 is 3 but Value4 is 16.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eBattleFunctionScriptDefinitionVariable
	{
		BattleScript = 0,
		Value = 1,
		Value2 = 2,
		Value3 = 3,
		Marker = 4,
		Id = 5,
		Id2 = 6,
		Enable = 7,
		Enable2 = 8,
		Animation = 9,
		AnimationLoop = 10,
		AnimationEvent = 11,
		InjectPlan = 12,
		Attribute = 13,
		DamageResponse = 14,
		GenEffectType = 15,
		Value4 = 16,
		Sound = 17,
		Bone = 18,
		Id3 = 19,
		Enable3 = 20,
		Enable4 = 21,
	}
}
