/*
 * Two facing values: Right is zero and so the default, Left is one.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

namespace PRIDALIN.ArenaStars {
  public enum eUnitFacingDirection {
    Right,
    Left,
  }
}
