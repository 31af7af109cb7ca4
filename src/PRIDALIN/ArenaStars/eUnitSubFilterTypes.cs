/*
 * Secondary unit selection modes; None is zero, so an unset value is None.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PRIDALIN.ArenaStars {
  public enum eUnitSubFilterTypes {
    None,
    ClosestUnit,
    FurthestUnit,
    HighestHPUnit,
    LowestHPUnit,
    HighestManaCost,
  }
}
