// Stand-in for the Unity engine (not the engine itself): an audio clip, a blank placeholder with a length and no samples.
namespace UnityEngine
{
    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }

    /// <summary>
    /// A clip holds no sound: only its length (samples over frequency) and its load state.
    /// A placeholder made without samples lasts DefaultLength seconds.
    /// </summary>
    public partial class AudioClip : Object
    {
        /// <summary>The length of a placeholder clip that was given no samples.</summary>
        public const float DefaultLength = 1f;

        public AudioClip() : this("AudioClip", (int)(DefaultLength * 44100), 1, 44100) { }

        AudioClip(string name, int lengthSamples, int channels, int frequency)
        {
            this.name = name;
            samples = lengthSamples;
            this.channels = channels;
            this.frequency = frequency;
            loadState = AudioDataLoadState.Loaded;
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip(name, lengthSamples, channels, frequency);
        }

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
        public AudioDataLoadState loadState { get; private set; }
        public bool preloadAudioData { get { return true; } }

        public bool LoadAudioData() { loadState = AudioDataLoadState.Loaded; return true; }
        public bool UnloadAudioData() { loadState = AudioDataLoadState.Unloaded; return true; }
    }
}
