/*
 * Unit range categories, implicitly Melee 0, Medium 1, Short 2 and Long 3.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PRIDALIN.ArenaStars
{
  public enum eUnitRangeType
  {
    Melee,
    Medium,
    Short,
    Long,
  }
}
