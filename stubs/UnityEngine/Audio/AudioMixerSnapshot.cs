// Stand-in for the Unity engine (not the engine itself): a snapshot of an audio mixer.
namespace UnityEngine.Audio
{
    /// <summary>TransitionTo makes this the mixer's current snapshot; the blend time is kept, nothing is heard.</summary>
    public partial class AudioMixerSnapshot : Object
    {
        internal AudioMixerSnapshot(AudioMixer mixer, string snapshotName)
        {
            audioMixer = mixer;
            name = snapshotName;
        }

        public AudioMixer audioMixer { get; private set; }

        /// <summary>The time given to the last transition to this snapshot.</summary>
        public float lastTransitionTime { get; private set; }

        public void TransitionTo(float timeToReach)
        {
            lastTransitionTime = timeToReach;
            audioMixer.currentSnapshot = this;
        }
    }
}
