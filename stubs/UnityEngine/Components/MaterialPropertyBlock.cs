// Stand-in for the Unity engine (not the engine itself): a block of shader property values that a renderer lays over its materials.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps only colours and floats, in separate tables keyed by property ID; CopyFrom replaces
    /// this block's values with another's.
    /// </summary>
    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
        internal readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        public bool isEmpty { get { return colors.Count == 0 && floats.Count == 0; } }

        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { colors[nameID] = value; }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { Color c; return colors.TryGetValue(nameID, out c) ? c : default(Color); }

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { floats[nameID] = value; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { float f; return floats.TryGetValue(nameID, out f) ? f : 0f; }

        public void Clear()
        {
            colors.Clear();
            floats.Clear();
        }

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            Clear();
            foreach (KeyValuePair<int, Color> kv in other.colors) colors[kv.Key] = kv.Value;
            foreach (KeyValuePair<int, float> kv in other.floats) floats[kv.Key] = kv.Value;
        }
    }
}
