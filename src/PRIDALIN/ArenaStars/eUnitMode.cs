using UnityEngine;
using UnityEngine.EventSystems;

namespace PRIDALIN.ArenaStars
{
  /// <summary>
  /// Units use this to define if any special properties are
  /// active, like when a hero about to be charged.
  /// </summary>
  public enum eUnitMode
  {
    /// <summary>
    /// Any = -1 lies outside the real modes, which start at Basic = 0; it matches every mode.
    /// </summary>
    Any = -1,
    Basic,
    Charge,
    AlternateForm,
  }
}
