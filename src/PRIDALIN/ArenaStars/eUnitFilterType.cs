using UnityEngine;
using UnityEngine.EventSystems;

namespace PRIDALIN.ArenaStars
{
  /// <summary>
  /// Filters enable units to communicate with
  /// each other.  The following options are available...
  ///
  /// unit type (archetype or behavior type)
  /// marker (tagging system)
  /// has attributes
  /// attribute stat comparison
  /// relative distances
  /// team
  /// self
  ///
  /// These allow units to filter information about other
  /// units and narrow down options to make a decision.
  /// </summary>
  public enum eUnitFilterType
  {
    /// <summary>
    /// Implicit values from 0; new filters go at the end, after IsFlying, to keep stored values
    /// stable.
    /// </summary>
    UnitType,
    Team,
    Marker,
    Self,
    HasAttribute,
    AttributeValue,
    AttributePercent,
    Distance,
    ArenaSide,
    /// <summary>
    /// Is this object in battle.  Useful for TF utility stand's to
    /// always find targets in battle without looking for already spawned
    /// TF.  Helps with performance.  Targets can be both friendly and enemy
    /// sources.
    /// </summary>
    InBattle,
    /// <summary>
    /// Diagonal distance is simple hypotenuse of arena x and y.
    /// </summary>
    ArenaDistance,
    /// <summary>
    /// This is the diagonal distance between arena height.  This is used for
    /// area of effects without false results for units that are at the same
    /// height but slightly father away.
    /// </summary>
    VerticalDistance,
    /// <summary>
    /// Determines if a unit is in an idle state, as opposed to aggresive or
    /// battle.
    /// </summary>
    IsIdle,
    /// <summary>
    /// Determines that a unit is is airborne.
    /// </summary>
    IsFlying,
  }
}
