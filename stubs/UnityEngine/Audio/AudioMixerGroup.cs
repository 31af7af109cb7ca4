// Stand-in for the Unity engine (not the engine itself): a group of an audio mixer, named by its path.
namespace UnityEngine.Audio
{
    public partial class AudioMixerGroup : Object
    {
        internal AudioMixerGroup(AudioMixer mixer, string path)
        {
            audioMixer = mixer;
            this.path = path;
            int slash = path.LastIndexOf('/');
            name = slash >= 0 ? path.Substring(slash + 1) : path;
        }

        public AudioMixer audioMixer { get; private set; }
        internal string path { get; private set; }
    }
}
