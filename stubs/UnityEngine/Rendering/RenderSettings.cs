// Stand-in for the Unity engine (not the engine itself): the scene's lighting and fog settings, kept as set.
namespace UnityEngine
{
    public static partial class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.gray;
    }
}
