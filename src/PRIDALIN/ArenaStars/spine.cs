/*
 * Defines enums for animation event kinds, animation kinds, bone points, control functions and
 * control effect kinds. Every one starts at None (0) and takes implicit sequential values. Only
 * eSpineAnimationType ends with a Count entry.
 */
namespace PRIDALIN.ArenaStars {
  public enum eSpineAnimationEventType {
    None,
    Finished,
    Attack,
    Cast,
    Sound,
    Appear,
    Burrow,
    StartTransform,
    EndTransform,
    Explode,
    DroneSpawn,
    MineSpawn,
    MissileSpawn,
    Spawn_Star,
    Effect,
    /// <summary>
    /// Attack2 to Attack4 take values 15 to 17 and are not adjacent to Attack at 2.
    /// </summary>
    Attack2,
    Attack3,
    Attack4,
  }

  public enum eSpineAnimationType {
    None,
    Idle,
    Move,
    Attack,
    Death,
    Victory,
    EngineDoorsOpen,
    EngineDoorsOpenIdle,
    EngineDoorsClose,
    EngineDoorsCloseIdle,
    Ability1_Start,
    Ability1_Idle,
    Ability1_End,
    Ability2_Start,
    Ability2_Idle,
    Ability2_End,
    Ability3_Start,
    Ability3_Idle,
    Ability3_End,
    Hit,
    Stun,
    Transmute_Begin,
    Transmute_End,
    EngineStopFromWalk,
    ScreenTeamEdit,
    ScreenVersus,
    EngineDestroyed,
    Defeat,
    Spawn,
    ChargeUp,
    ScreenBundle,
    /// <summary>
    /// Count is 31, one past ScreenBundle (30), and equals the number of entries before it only
    /// while it stays last.
    /// </summary>
    Count
  }

  public enum eSpineBoneType {
    None,
    Melee_Point_0,
    Melee_Point_1,
    Ranged_Point_0,
    Ranged_Point_1,
    AttackBuff,
    SpeedBuff,
    HeadFX,
    DefenseCenter,
    IronBall_Root,
  }

  public enum eSpineControlFunctions {
    None,
    Create,
    Destroy,
    SetToEnd,
    PlayAnimation,
  }

  public enum eSpineControlType {
    None,
    GenEffect,
    PrefabEffect,
    ParticleEffect,
    Ghost,
    ScreenShake,
  }
}
