/*
 * Prefab effect kinds, all with explicit values. The first block runs 0 to 15, then separate
 * blocks begin at 1000, 2000 and 3000 and count up by one each. Because the values leave gaps, the
 * highest value is not the member count, and a plain loop from 0 to some N would pass through
 * numbers that no member holds.
 */
namespace PRIDALIN.ArenaStars
{
	public enum ePrefabEffectType
	{
		None = 0,
		Revive = 1,
		Death = 2,
		RankUp = 3,
		DeathNoKO = 4,
		ProjectileTracer = 5,
		MageMissile = 6,
		HumpBackSlam = 7,
		Explosion_Small = 8,
		Explosion_Medium = 9,
		Explosion_Large = 10,
		HitSpark_Large = 11,
		HitSpark_Medium = 12,
		HitSpark_Small = 13,
		MekkanMissileTarget = 14,
		MekkanMissileExplode = 15,

		//DO NOT MOVE!!!!
		//All new additions add to the bottom
		REPLACETHIS_Shane = 1000,
		/// <summary>
		/// Values in this block run 1001 to 1039, each one more than the line above.
		/// </summary>
		CannonBall = 1001,
		CannonCommanderFire = 1002,
		WormDigging = 1003,
		Engine = 1004,
		ExoMinerStrike = 1005,
		JoustTrailEffect = 1006,
		ShieldHitSpark = 1007,
		MekkanGroundSlam = 1008,
		MekkanRocketLaunch = 1009,
		SpiralStunEffect = 1010,
		HypnoStun = 1011,
		BurrowTrail = 1012,
		BlunderBusterFireBlue = 1013,
		ManaExhaustTrail = 1014,
		BuzzkillSparks = 1015,
		LaserBulletBlue = 1016,
		TeaPrincessSteam = 1017,
		MekkanTurretProjectile = 1018,
		ManticoreAttack = 1019,
		RamTrailEffect = 1020,
		SugarSummonSplash = 1021,
		HealingCast = 1022,
		HealingCharge = 1023,
		HealingField = 1024,
		RamHit = 1025,
		RamStrike = 1026,
		SugarManDeath = 1027,
		JetteGuitarAttack = 1028,
		AmpSummonEffect = 1029,
		TeaSugarManSummon = 1030,
		SmallScorchEffect = 1031,
		MediumScorchEffect = 1032,
		TurretProjectileExplosion = 1033,
		TeaExplosionSummon = 1034,
		TeaAoEAttack = 1035,
		TeaTransformExplosion = 1036,
		JetteAmpAttack = 1037,
		StageSummonEffect = 1038,
		SummonStageExplosion = 1039,
		REPLACETHIS_Sam = 2000,
		/// <summary>
		/// This block's members run from 2001 to 2018.
		/// </summary>
		ManaBeamerCannonCharge = 2001,
		PogoSlam = 2002,
		NightmareAbility1Slash = 2003,
		NightmareAbility2Ectoplasm = 2004,
		NightmareAbility2GroundReach = 2005,
		NightmareAbility3SelfAura = 2006,
		NightmareAbility3TransformationStart = 2007,
		NightmareAbility3TransformationEnd = 2008,
		DuskSkid = 2009,
		RockerAbility3Groundwaves = 2010,
		RockerAbility3SelfGlow = 2011,
		RockerAbility3LightningSpit = 2012,
		ManaMissileExplosion = 2013,
		SugarRushAuraFx = 2014,
		SugarRushFx = 2015,
		ElectricShockwave = 2016,
		ElectricStrike = 2017,
		ArmykinAppear = 2018,
		REPLACETHIS_Simon = 3000,
		/// <summary>
		/// This block holds 3001 and 3002.
		/// </summary>
		EngineExplosion = 3001,
		TeaSplash = 3002,
	}
}
