/*
 * Enumerates ten team color entries, from This (0) to PrincessSpawnColor (9), with implicit
 * sequential values.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PRIDALIN.ArenaStars {
  public enum eTeamColorDefVariableMap {
    This,
    ColorTint,
    EngineParticleColor,
    PrincessSpotlightColor,
    EngineExplosionColor,
    UnitDeathSparklesColor,
    EngineFlashColor,
    EngineProjectileColor,
    PrincessGhostColor,
    PrincessSpawnColor,
  }
}
