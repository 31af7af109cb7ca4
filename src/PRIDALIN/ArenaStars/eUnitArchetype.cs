using System;
using UnityEngine;
using Random = System.Random;

namespace PRIDALIN.ArenaStars {
  /// <summary>
  /// Archetypes define the base settings of a unit, like range, speed, damage and health
  /// </summary>
  public enum eUnitArchetype {
    /// <summary>
    /// Implicit values from 0, so Hero = 0. Add new archetypes at the end only; inserting one
    /// renumbers those stored after it.
    /// </summary>
    Hero,
    Troop, // damage, health,
    Spell, // area of effect damage, health, always targetted
    TankPointDamage, // high health, low damage, point, any range or less, medium to slow speed
    RangedRadialDamage, // low health, high damage, area of effect effect, long range or less, medium to slow speed
    AssassinPointDamage, // high speed, low to medium health, medium to high, any to short range, single target, fast attack
    WarriorPointDamage, // low speed, medium health, medium damage, short to long range, fast attack
    RangedPointDamage, // any speed, low health, high damage, medium to any range, short attack speed
    RangedSiege, // any speed, low health, medium to high damage, area effect of effect, medium to any range, slow attack speed
    TankRanged, // high speed, low to medium health, any attack style, long to any range
    SiegePointDamage, // any speed, low health, high damage, favor buildings, medium to any range, slow attack speed
    PointDamagePoison, // any speed, low health, no primary damage, health reducing effects, medium to long range, medium to slow speed
    FlyingRadialDamage, // any speed, airborne, low health, area effect of effect, medium to long range, slow attack
    AreaDamage, // any speed, low health, takes travel to reach guranteed effectiveness, medium to long range area effect damage, slow to medium attack 
    Specialist, // can have any settings. This is a general category for anything out of box
    TankAreaDamage, // high health, low damage, area effect, any to long range, medium to slow speed
    Assassin, // high speed, low health, any attack style, melee or less, short veritcal distance
    PointDamage, // any speed / health / effect area / range, low damage, point of effect, high speed
    RangedAreaDamage, // low health, area of effect damage, any speed or range
    FlyingRanged, // any speed, low health, airborne, any range or less, slow to medium attack style
    FlyingPointDamage, // any speed, low health, airborne, any range or less, slow to medium attack style
  }
}
