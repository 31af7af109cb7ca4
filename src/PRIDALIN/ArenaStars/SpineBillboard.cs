using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// Marks the object that draws a unit's Spine skeleton as a billboard in the scene; callers only
    /// find it by name and hold it.
    /// </summary>
    public class SpineBillboard : MonoBehaviour
    {
    }
}
