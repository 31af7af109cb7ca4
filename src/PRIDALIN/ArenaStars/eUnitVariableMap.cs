/*
 * Enumerates nine unit data entries, from This (0) to Parent (8), with implicit sequential values.
 */
using UnityEngine;

namespace PRIDALIN.ArenaStars {
  public enum eUnitVariableMap {
    This,
    Attributes,
    Position,
    Team,
    Animations,
    TeamColors,
    FacingDirection,
    FacingNormal,
    Parent,
  }
}
