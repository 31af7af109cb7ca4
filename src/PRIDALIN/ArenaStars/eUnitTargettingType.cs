/*
 * Unit targeting choices; Closest is zero and therefore the default value of this type.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PRIDALIN.ArenaStars {
  public enum eUnitTargettingType {
    Closest,
    Hero,
    FriendlyHero,
    Engine,
    FriendlyEngine,
    Furthest,
    LowestHP,
    HighestHP,
  }
}
