// Stand-in for the Unity engine (not the engine itself): a particle system always comes with its renderer, as in the engine.
namespace UnityEngine
{
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public partial class ParticleSystem
    {
    }
}
