// Stand-in for the Unity engine (not the engine itself): the engine's components and assets that the game names.
// Nothing is drawn, simulated or played; each keeps the state the game sets on it. Members are added
// beside these in files of their own (partial classes).
namespace UnityEngine
{
    public partial class Renderer : Component { }
    public partial class MeshRenderer : Renderer { }
    public partial class SkinnedMeshRenderer : Renderer { }
    public partial class SpriteRenderer : Renderer { }
    public partial class TrailRenderer : Renderer { }
    public partial class LineRenderer : Renderer { }
    public partial class ParticleSystemRenderer : Renderer { }
    public partial class MeshFilter : Component { }
    public partial class ParticleSystem : Component { }
    public partial class Animator : Behaviour { }
    public partial class Animation : Behaviour { }
    public partial class Camera : Behaviour { }
    public partial class Light : Behaviour { }
    public partial class Collider : Component { }
    public partial class BoxCollider : Collider { }
    public partial class MeshCollider : Collider { }
    public partial class Collider2D : Behaviour { }
    public partial class BoxCollider2D : Collider2D { }
    public partial class CircleCollider2D : Collider2D { }
    public partial class Rigidbody : Component { }
    public partial class Rigidbody2D : Component { }
    public partial class Material : Object { }
    public partial class Shader : Object { }
    public partial class Mesh : Object { }
    public partial class Texture : Object { }
    public partial class Texture2D : Texture { }
    public partial class RenderTexture : Texture { }
    public partial class Sprite : Object { }
    public partial class Font : Object { }
    public partial class AssetBundle : Object { }
    public partial class RuntimeAnimatorController : Object { }
    public partial class AnimationClip : Object { }
}

namespace UnityEngine.AI
{
    public partial class NavMeshAgent : Behaviour { }
}

namespace UnityEngine.Rendering
{
    public partial class SortingGroup : Behaviour { }
}

namespace UnityEngine.EventSystems
{
    public partial class EventSystem : Behaviour { }
}
