namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The loaded definition files. ArenaStars.LoadJSONDefs fills each field from the file of its
	/// type's name (a field stays null when its file is missing) and then sets initialized.
	/// Single defs are looked up by id through TinyDefinition.LookupDefinition.
	/// </summary>
	public static class DefManager
	{
		public static bool initialized;

		public static TinyLocalNotifDataFile localNotifDefs;
		public static TeamFighterDataFile teamFighterData;
		public static MinionDataFile minionData;
		public static ManakinDataFile manakinData;
		public static PrincessDataFile princessData;
		public static AbilityDataFile abilityData;
		public static ArenaDataFile arenaDefs;
		public static EngineDataFile engineData;
		public static ProjectileDataFile projectileData;
		public static PropDataFile propData;
		public static StatusEffectDataFile statusEffectData;
		public static ChestDataFile chestDataFile;
		public static ProcessedSpineAnimationDataFile spineAnimationDataFile;
		public static GlobalGameDefs globalGameDefs;
		public static BattleDefsFile battleDefsFile;
		public static ShopDefsFile shopDefsFile;
		public static UnitProgressionsFile unitProgressionFile;
		public static CardDataFile cardDataFile;
		public static AIDataFile aiDataFile;
		public static NewsDataFile newsDataFile;
		public static QuestDataFile questDataFile;
		public static AchievementDataFile achievementDataFile;
	}
}
