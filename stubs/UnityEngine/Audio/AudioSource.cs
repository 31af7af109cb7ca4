// Stand-in for the Unity engine (not the engine itself): an audio source that plays nothing but keeps its play state and time.
namespace UnityEngine
{
    /// <summary>
    /// Playback follows the engine's clock (Time.unscaledTime, which the frame loop advances):
    /// time runs at pitch speed from Play (after a PlayDelayed delay), wraps when loop is set and
    /// ends at the clip's length otherwise. A delayed source counts as playing during its delay.
    /// </summary>
    public partial class AudioSource : Behaviour
    {
        AudioClip _clip;
        float _pitch = 1f;
        bool _playing;
        // the clip position at the engine time _anchor; playback starts at _anchor when delayed
        float _anchorPosition;
        float _anchor;

        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        public AudioClip clip
        {
            get { return _clip; }
            set { if (_clip != value) { _clip = value; _playing = false; _anchorPosition = 0f; } }
        }

        public float pitch
        {
            get { return _pitch; }
            set { Rebase(); _pitch = value; }
        }

        /// <summary>The play position in seconds within the clip.</summary>
        public float time
        {
            get
            {
                float p = RawPosition();
                if (_clip == null || _clip.length <= 0f) return 0f;
                if (loop) return p % _clip.length;
                return Mathf.Min(p, _clip.length);
            }
            set { _anchorPosition = value; _anchor = Mathf.Max(Time.unscaledTime, _anchor); }
        }

        public bool isPlaying
        {
            get
            {
                if (!_playing || _clip == null || !isActiveAndEnabled) return false;
                if (loop) return true;
                return RawPosition() < _clip.length;
            }
        }

        float RawPosition()
        {
            if (!_playing) return _anchorPosition;
            float elapsed = Time.unscaledTime - _anchor;
            return elapsed <= 0f ? _anchorPosition : _anchorPosition + elapsed * Mathf.Abs(_pitch);
        }

        void Rebase()
        {
            if (_playing && Time.unscaledTime > _anchor)
            {
                _anchorPosition = RawPosition();
                _anchor = Time.unscaledTime;
            }
        }

        public void Play() { PlayDelayed(0f); }

        public void PlayDelayed(float delay)
        {
            if (_clip == null) return;
            _playing = true;
            _anchorPosition = 0f;
            _anchor = Time.unscaledTime + Mathf.Max(0f, delay);
        }

        public void Stop()
        {
            _playing = false;
            _anchorPosition = 0f;
        }

        public void Pause()
        {
            if (!_playing) return;
            _anchorPosition = RawPosition();
            _playing = false;
        }

        public void UnPause()
        {
            if (_playing || _clip == null) return;
            _playing = true;
            _anchor = Time.unscaledTime;
        }
    }
}
