// Stand-in for the Unity engine (not the engine itself): LayerMask, computed for real.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A bit mask of layers (bit n set = layer n included). Only the engine's builtin layer names
    /// are known.
    /// </summary>
    [Serializable]
    public struct LayerMask
    {
        public int value;

        static readonly string[] builtinLayerNames =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI"
        };

        public static implicit operator int(LayerMask mask) { return mask.value; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.value = intVal;
            return mask;
        }

        /// <summary>The layer index of a builtin layer name, or -1 if there is none by that name.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            return Array.IndexOf(builtinLayerNames, layerName);
        }

        /// <summary>The name of a builtin layer, or an empty string for any other index.</summary>
        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < builtinLayerNames.Length ? builtinLayerNames[layer] : "";
        }

        /// <summary>The mask with the bits of the named layers set; unknown names add nothing.</summary>
        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null)
            {
                throw new ArgumentNullException(nameof(layerNames));
            }
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
