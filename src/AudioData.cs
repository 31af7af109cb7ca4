using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "BrinoRel/AudioData", fileName = "AudioData")]
[Reflective]
public class AudioData : ScriptableObject
{
    /// <summary>
    /// The number of pooled sound-effect sources TinyAudio creates at Init.
    /// </summary>
    public const int AudioBufferSize = 24;

    [Header("Mixer")]
    public AudioMixer mixer;
    [Header("Music")]
    [Filter("Music")]
    public MusicDef[] musicData;
    [Header("Sound Effects")]
    [Filter("SoundFX")]
    public SoundFXDef[] soundFXData;

    [Header("Voice Callouts")]
    [Filter("SoundFX")]
	public SoundFXDef[] voiceData;

    [Header("Audio Settings")]
    public AnimationCurve musicFadeOut;
    public AnimationCurve musicFadeIn;
    public float MusicCrossFadeDuration;
    public float potentialReviveCrossFadeDuration;
    public float revivingFadeOutDuration;
    public float revivedResumeFadeInDuration;

    public Dictionary<int, MusicDef> music;
    public Dictionary<int, SoundFXDef> soundFx;
    public Dictionary<int, SoundFXDef> voices;

    /// <summary>
    /// The fall off max radius. Sounds coming from objects that are out side of this radius and listening source will not play
    /// </summary>
    public float fallOffMaxRadius = 10;

    /// <summary>
    /// The fall off min radius. Objects within this distance from the listening source will have full volume and those that are between max and min will have volume depenedent on distance.
    /// </summary>
    public float fallOffMinRadius = 7;

    [Header("Snapshot Transition Times")]
    public float toLowPassTime = 2;
    public float toMainTime = 1;

    /// <summary>
    /// The id tables are rebuilt whenever the asset is enabled; a duplicate id keeps the last entry
    /// in the array.
    /// </summary>
    void OnEnable ()
    {
        music = new Dictionary<int, MusicDef>();
        soundFx = new Dictionary<int, SoundFXDef>();
		voices = new Dictionary<int, SoundFXDef> ();

        for (int i = 0; i < musicData.Length; ++i)
        {
            var music = musicData[i];
            // this. is needed because the local variable shadows the music field.
            this.music[music.musicId] = music;
        }

        for (int i = 0; i < soundFXData.Length; ++i)
        {
            var sound = soundFXData[i];
            soundFx[sound.soundId] = sound;
        }

		for (int i = 0; i < voiceData.Length; ++i)
		{
			var sound = voiceData[i];
			voices[sound.soundId] = sound;
		}
    }
}
