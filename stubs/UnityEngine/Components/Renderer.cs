// Stand-in for the Unity engine (not the engine itself): a renderer's material, sorting, lighting flags, material list, property block and world-space bounds; a sprite renderer's tint; a material's keywords and named properties.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public partial class Renderer
    {
        Material materialField;
        /// <summary>The renderer's own material (made on first use).</summary>
        public Material material { get { return materialField ?? (materialField = new Material()); } set { materialField = value; } }
        public Material sharedMaterial { get { return material; } set { material = value; } }
        public bool enabled { get; set; } = true;

        readonly MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();
        Material[] materialsField;

        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;

        /// <summary>All the renderer's materials; the first is <see cref="material"/>.</summary>
        public Material[] sharedMaterials
        {
            get
            {
                if (materialsField == null || materialsField.Length == 0 || materialsField[0] != material)
                {
                    materialsField = new Material[] { material };
                }
                return materialsField;
            }
            set
            {
                materialsField = value;
                if (value != null && value.Length > 0) material = value[0];
            }
        }
        public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }

        /// <summary>Copies the renderer's block into the given one.</summary>
        public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.CopyFrom(propertyBlock); }
        /// <summary>Stores a copy of the given block (null clears it).</summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null) propertyBlock.Clear();
            else propertyBlock.CopyFrom(properties);
        }

        /// <summary>
        /// The world box the renderer covers. No mesh is built (nothing is drawn), so it is the
        /// empty box at the renderer's world position.
        /// </summary>
        public Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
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

        readonly HashSet<string> keywords = new HashSet<string>();
        readonly MaterialPropertyBlock values = new MaterialPropertyBlock();

        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }

        public void SetColor(string name, Color value) { values.SetColor(name, value); }
        public void SetColor(int nameID, Color value) { values.SetColor(nameID, value); }
        public Color GetColor(string name) { return values.GetColor(name); }
        public Color GetColor(int nameID) { return values.GetColor(nameID); }
        public void SetFloat(string name, float value) { values.SetFloat(name, value); }
        public void SetFloat(int nameID, float value) { values.SetFloat(nameID, value); }
        public float GetFloat(string name) { return values.GetFloat(name); }
        public float GetFloat(int nameID) { return values.GetFloat(nameID); }
    }

    public partial class TrailRenderer
    {
        public Gradient colorGradient { get; set; } = new Gradient();
        public float startWidth { get; set; } = 1f;
        /// <summary>Drops the trail's points; nothing is drawn, so there is nothing else to drop.</summary>
        public void Clear() { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum LightProbeUsage { Off, BlendProbes, UseProxyVolume, CustomProvided }
    public enum ReflectionProbeUsage { Off, BlendProbes, BlendProbesAndSkybox, Simple }
}
