using UnityEngine;
using UnityEngine.EventSystems;

namespace PRIDALIN.ArenaStars {
  /// <summary>
  /// To check that an evaulation passes, every hard check must succeed and
  /// the total sum of weights must meet the passing weight.
  ///
  /// The return value of this communitcates if all checks pass(3) or have a chance to still pass(2).
  /// </summary>
  public enum eUnitEvalResults {
    /// <summary>
    /// NotEvaluated = 0 is the default value, so a result that was never set reads as this.
    /// </summary>
    NotEvaluated, // should never be returned
    /// <summary>
    /// Values rise with how much passed, from 1 to 3, so a result of at least MeetsHardParams (2)
    /// means it can still pass.
    /// </summary>
    DoesNotMeetHardParams, // at least one hard check has failed
    MeetsHardParams, // all hard checks have succeeded
    MeetsAllParams, // all hard checks have succeeded and the total sum of weights meets the passing weight
  }


}
