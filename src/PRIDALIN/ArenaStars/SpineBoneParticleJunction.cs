using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// Joins a particle effect to a unit's Spine skeleton; Game keeps a list of the live ones.
    /// </summary>
    public class SpineBoneParticleJunction : MonoBehaviour
    {
    }
}
