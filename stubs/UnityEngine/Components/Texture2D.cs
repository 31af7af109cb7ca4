// Stand-in for the Unity engine (not the engine itself): a texture's size, sampling settings and pixels kept in memory.
namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public partial class Texture
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public int anisoLevel { get; set; } = 1;
    }

    public partial class Texture2D
    {
        internal Color32[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        /// <summary>The pixels row by row from the bottom row up.</summary>
        public Color32[] GetPixels32()
        {
            if (pixels == null) pixels = new Color32[width * height];
            return (Color32[])pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length != width * height) throw new System.ArgumentException("SetPixels32 called with invalid number of pixels in the array");
            pixels = (Color32[])colors.Clone();
        }

        /// <summary>Uploads to the GPU in the engine; nothing to do here.</summary>
        public void Apply() { }
    }
}
