// Stand-in for the Unity engine (not the engine itself): objects that are assets (prefabs) rather than part of the scene.
namespace UnityEngine
{
    public sealed partial class GameObject
    {
        /// <summary>Takes the object out of the scene: an asset is not found, described or destroyed with the scene.</summary>
        internal void MarkAsAsset() { all.Remove(this); }
    }
}
