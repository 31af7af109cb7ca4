// Stand-in for the Unity engine (not the engine itself): Gradient, computed for real.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// A colour over time in [0, 1]: colour keys give r, g, b and alpha keys give a, each blended
    /// linearly between its neighbouring keys and held flat before the first and after the last.
    /// A new gradient is opaque white throughout.
    /// </summary>
    [Serializable]
    public class Gradient
    {
        GradientColorKey[] colorKeyArray =
        {
            new GradientColorKey(Color.white, 0f),
            new GradientColorKey(Color.white, 1f)
        };

        GradientAlphaKey[] alphaKeyArray =
        {
            new GradientAlphaKey(1f, 0f),
            new GradientAlphaKey(1f, 1f)
        };

        /// <summary>A copy of the colour keys in time order; setting it replaces them.</summary>
        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])colorKeyArray.Clone(); }
            set { colorKeyArray = value == null ? new GradientColorKey[0] : value.OrderBy(k => k.time).ToArray(); }
        }

        /// <summary>A copy of the alpha keys in time order; setting it replaces them.</summary>
        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])alphaKeyArray.Clone(); }
            set { alphaKeyArray = value == null ? new GradientAlphaKey[0] : value.OrderBy(k => k.time).ToArray(); }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color result = EvaluateColor(time);
            result.a = EvaluateAlpha(time);
            return result;
        }

        Color EvaluateColor(float time)
        {
            GradientColorKey[] keys = colorKeyArray;
            if (keys.Length == 0)
            {
                return Color.white;
            }
            if (time <= keys[0].time)
            {
                return keys[0].color;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    GradientColorKey from = keys[i - 1];
                    GradientColorKey to = keys[i];
                    float span = to.time - from.time;
                    float t = span > 0f ? (time - from.time) / span : 1f;
                    return Color.LerpUnclamped(from.color, to.color, t);
                }
            }
            return keys[keys.Length - 1].color;
        }

        float EvaluateAlpha(float time)
        {
            GradientAlphaKey[] keys = alphaKeyArray;
            if (keys.Length == 0)
            {
                return 1f;
            }
            if (time <= keys[0].time)
            {
                return keys[0].alpha;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    GradientAlphaKey from = keys[i - 1];
                    GradientAlphaKey to = keys[i];
                    float span = to.time - from.time;
                    float t = span > 0f ? (time - from.time) / span : 1f;
                    return from.alpha + (to.alpha - from.alpha) * t;
                }
            }
            return keys[keys.Length - 1].alpha;
        }
    }
}
