// Stand-in for the Unity engine (not the engine itself): an Animator without a controller keeps its parameters and its state's name and time.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps parameter values by name hash, unchecked against parameters, and one state whose time
    /// Update advances by deltaTime times speed.
    /// </summary>
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
        public float defaultFloat;
        public int defaultInt;
        public bool defaultBool;
        public int nameHash { get { return Animator.StringToHash(name); } }
    }

    public struct AnimatorStateInfo
    {
        internal int nameHash;
        internal float time;
        public float length { get; internal set; }
        public int fullPathHash { get { return nameHash; } }
        public int shortNameHash { get { return nameHash; } }
        public float normalizedTime { get { return length > 0f ? time / length : 0f; } }
        public bool IsName(string name) { return Animator.StringToHash(name) == nameHash; }
    }

    public partial class Animator
    {
        readonly Dictionary<int, object> values = new Dictionary<int, object>();
        AnimatorStateInfo state;

        public AnimatorControllerParameter[] parameters { get; set; } = new AnimatorControllerParameter[0];
        public float speed { get; set; } = 1f;

        /// <summary>A stable hash of the name (FNV-1a), as the engine hashes state and parameter names.</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name ?? string.Empty) { h ^= c; h *= 16777619; }
                return (int)h;
            }
        }

        T Get<T>(int id) { return values.TryGetValue(id, out var v) ? (T)v : default(T); }
        public bool GetBool(string name) { return Get<bool>(StringToHash(name)); }
        public bool GetBool(int id) { return Get<bool>(id); }
        public float GetFloat(string name) { return Get<float>(StringToHash(name)); }
        public float GetFloat(int id) { return Get<float>(id); }
        public int GetInteger(string name) { return Get<int>(StringToHash(name)); }
        public int GetInteger(int id) { return Get<int>(id); }
        public void SetBool(string name, bool value) { values[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { values[id] = value; }
        public void SetFloat(string name, float value) { values[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { values[id] = value; }
        public void SetInteger(string name, int value) { values[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { values[id] = value; }
        /// <summary>
        /// The trigger stays set until ResetTrigger, unlike Unity, where a transition that uses it
        /// clears it.
        /// </summary>
        public void SetTrigger(string name) { values[StringToHash(name)] = true; }
        public void ResetTrigger(string name) { values[StringToHash(name)] = false; }

        /// <summary>
        /// Both Play overloads and GetCurrentAnimatorStateInfo ignore the layer, so one state
        /// serves every layer, unlike Unity, which keeps one per layer.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { state = new AnimatorStateInfo { nameHash = StringToHash(stateName), time = normalizedTime * state.length }; }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) { state = new AnimatorStateInfo { nameHash = stateNameHash, time = normalizedTime * state.length }; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return state; }

        void Update() { state.time += Time.deltaTime * speed; }
    }
}
