// Stand-in for the Unity engine (not the engine itself): an audio mixer asset with its groups, snapshots and exposed parameters.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    /// <summary>
    /// Groups are named by path from the Master group ("Master/Music"); exposed parameters hold the
    /// floats set on them. A new mixer has only the Master group and the snapshot "Snapshot", as a
    /// fresh mixer asset does; AddGroup and AddSnapshot give it what an asset would carry.
    /// </summary>
    public partial class AudioMixer : Object
    {
        readonly List<AudioMixerGroup> _groups = new List<AudioMixerGroup>();
        readonly List<AudioMixerSnapshot> _snapshots = new List<AudioMixerSnapshot>();
        readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();

        public AudioMixer()
        {
            name = "AudioMixer";
            AddGroup("Master");
            AddSnapshot("Snapshot");
        }

        /// <summary>The snapshot last transitioned to.</summary>
        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        public AudioMixerGroup AddGroup(string path)
        {
            var group = new AudioMixerGroup(this, path);
            _groups.Add(group);
            return group;
        }

        public AudioMixerSnapshot AddSnapshot(string snapshotName)
        {
            var snapshot = new AudioMixerSnapshot(this, snapshotName);
            _snapshots.Add(snapshot);
            if (currentSnapshot == null) currentSnapshot = snapshot;
            return snapshot;
        }

        /// <summary>Groups whose path contains subPath (case-insensitive), in the order they were added.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            var found = new List<AudioMixerGroup>();
            foreach (var g in _groups)
                if (string.IsNullOrEmpty(subPath) || g.path.IndexOf(subPath, System.StringComparison.OrdinalIgnoreCase) >= 0)
                    found.Add(g);
            return found.ToArray();
        }

        public AudioMixerSnapshot FindSnapshot(string snapshotName)
        {
            foreach (var s in _snapshots)
                if (s.name == snapshotName) return s;
            return null;
        }

        public bool SetFloat(string parameterName, float value) { _parameters[parameterName] = value; return true; }

        public bool GetFloat(string parameterName, out float value) { return _parameters.TryGetValue(parameterName, out value); }

        public bool ClearFloat(string parameterName) { return _parameters.Remove(parameterName); }
    }
}
