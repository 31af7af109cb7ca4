/*
 * Enumerates three unit animation entries: This (0), Animation (1) and Facing (2).
 */
using UnityEngine;

namespace PRIDALIN.ArenaStars {
  public enum eUnitAniamtionVariableMap {
    This,
    Animation,
    Facing
  }
}
