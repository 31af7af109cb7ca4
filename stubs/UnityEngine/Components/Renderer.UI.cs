// Stand-in for the Unity engine (not the engine itself): a renderer's material and a sprite renderer's tint.
namespace UnityEngine
{
    public partial class Renderer
    {
        Material materialField;
        /// <summary>The renderer's own material (made on first use).</summary>
        public Material material { get { return materialField ?? (materialField = new Material()); } set { materialField = value; } }
        public Material sharedMaterial { get { return material; } set { material = value; } }
        public bool enabled { get; set; } = true;
    }

    public partial class SpriteRenderer
    {
        public Color color { get; set; } = Color.white;
        public Sprite sprite { get; set; }
    }

    public partial class Material
    {
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public Color color { get; set; } = Color.white;
    }
}
