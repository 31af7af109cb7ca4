/*
 * Plays music, one-shot and looping sound effects, and dialog through a fixed pool of Unity
 * AudioSources built once by Init. Sound and music definitions come from the AudioData asset, and
 * their clips load asynchronously from asset bundles and are cached on the definition. PlaySound
 * only queues a SoundEffectRequest; Tick, which must be called every frame after Init, starts
 * queued requests once their clip data is loaded and a pooled source is free, and returns finished
 * sources to the pool. Music alternates between two sources so one can fade out while the other
 * fades in, driven by coroutines over the fade curves in AudioData.
 */
using UnityEngine;
using UnityEngine.Audio;

using System.Collections.Generic;

using System;
using System.Collections;

[Serializable]
public class SoundFXDef
{
	/// <summary>
	/// Only used for display by ToString.
	/// </summary>
	public string niceName;
    public eAssetBundleType bundleType;
	public const int None = 0;

	public int soundId;
    /// <summary>
    /// One entry per clip variant; GetClip picks one at random when there is more than one, and an
    /// empty list makes HasClips false so lookups treat the definition as unusable.
    /// </summary>
    public List<string> clipPaths;
    /// <summary>
    /// The default name "SoundFX" maps to the cached soundFxGroup in TinyAudio.Tick; any other name
    /// is looked up on the mixer each time the sound starts, falling back to soundFxGroup when no
    /// group matches.
    /// </summary>
    public string mixerGroup = "SoundFX";
    [Range(0, 1)]
    public float volume = 1;
    /// <summary>
    /// The pitch of the sound clip.
    /// For variation
    /// </summary>
    public float pitch = 1;

    /// <summary>
    /// If multiple clips, how much variance in pitch is allowed.
    /// </summary>
    public float pitchVariance;

    /// <summary>
    /// The minimum time since last play. The amount of time that has to pass before the sound can be played again
    /// </summary>
    public float minimumTimeSinceLastPlay;
    /// <summary>
    /// Only values above 0 make the sound loop; PlaySound uses this value when the caller passes
    /// -1.
    /// </summary>
    [Tooltip("Set This To A Number Greater then 0 if you want the sound fx to play that many times then stop.")]
    public int loopCount = -1;
    /// <summary>
    /// Used by PlaySound only when the caller passes a delay of 0.
    /// </summary>
    public float delay = 0;
    public bool disable = false; // for debugging/isolation testing 
    [NonSerialized]
    AudioClip[] loadedClips;
    /// <summary>
    /// Delivers a clip through onLoadedClip and also returns it when it was already cached; when
    /// the clip must first be loaded, the return value is null and the callback runs once the
    /// bundle load finishes. With no clip paths the callback is never invoked.
    /// </summary>
    public AudioClip GetClip(Action<AudioClip> onLoadedClip)
    {
        AudioClip result = null;
        if (clipPaths.Count > 0)
        {
            int clipIndex;
            if (clipPaths.Count == 1)
            {
                clipIndex = 0;
            }
            else
            {
                // A random index is chosen on every call, so repeated plays of a multi-clip sound
                // vary between clips.
                clipIndex = clipPaths.RandomIndex();
            }

            var clipPath = clipPaths[clipIndex];
            if (loadedClips.IsNullOrEmpty())
            {
                loadedClips = new AudioClip[clipPaths.Count];
            }
            result = loadedClips [clipIndex];

			if (result == null)
			{
                // The loaded clip is stored in the slot for this index before the callback runs. A
                // failed load stores null and passes null on, so the next call for that index
                // tries loading again.
                TinyRes.LoadResFromBundleAsync<AudioClip>(bundleType, clipPath, (clipLoaded) =>
				{
					
					if (clipLoaded == null)
					{
						TinyDebug.LogError("[TinyAudio] - COULD NOT FIND A CLIP TO PLAY FOR THIS SOUND EFFECT " + clipPath);
					}

					loadedClips[clipIndex] = clipLoaded;
					onLoadedClip(clipLoaded);
				});

			}
			else
			{
				onLoadedClip(result);
			}
        }

        return result;
    }

    /// <summary>
    /// Has no body and is not referenced in this class.
    /// </summary>
    void OnLoadedClip(AudioClip clip)
    {

    }

    public bool HasClips()
    {
        return !clipPaths.IsNullOrEmpty();
    }

    public override string ToString()
    {
        // Shows only the first clip path, or "NA" when there are none.
        return string.Format("{0} (Id: {1}, Clips: {2})", niceName, soundId, HasClips() ? clipPaths[0] : "NA");
    }
}

[Serializable]
public class MusicDef
{
    public int musicId;
    public string niceName;
    public string clipPath;
    [Range(0, 1)]
    public float volume = 1;
    /// <summary>
    /// The pitch of the sound clip.
    /// For variation
    /// </summary>
    [Range(0, 2)]
    public float pitch = 1;
    public bool loop = true;
    /// <summary>
    /// Holds the loaded clip once PlayMusic has received it, so later plays of the same track skip
    /// the bundle load.
    /// </summary>
    public AudioClip clip;

    /// <summary>
    /// Calls back right away with the cached clip; otherwise loads from the music bundle and passes
    /// the result on without storing it here, since PlayMusic does the storing.
    /// </summary>
    public void GetClip(Action<AudioClip> onClipLoaded)
    {
        if (clip != null)
        {
            onClipLoaded(clip);
        }
        else
        {
            TinyRes.LoadResFromBundleAsync<AudioClip>(eAssetBundleType.music, clipPath, onClipLoaded);
        }
    }

    public override string ToString()
    {
        return string.Format("{0} (Id: {1}, Path: {2})", niceName, musicId, clipPath);
    }
}

public class TinyAudio
{
    /// <summary>
    /// Names of mixer snapshots used by TransitionToMain and TransitionToLowPass.
    /// </summary>
    public const string MAIN_SNAPSHOT = "Main";
    public const string LOW_PASS_SNAPSHOT = "LowPass";

    static AudioData _data;

	/// <summary>
	/// Loads the AudioData resource on first access and reuses it afterwards.
	/// </summary>
	public static AudioData Data
	{
		get
		{
			if (_data == null)
			{
				_data = TinyRes.LoadRes<AudioData>("Data/AudioData");
			}

			return _data;
		}
	}

    public static AudioMixer audioMixer;
    public static AudioMixerGroup soundFxGroup;

    /// <summary>
    /// Two music sources; _currentMusicSource and _fadeMusicSource index into this array.
    /// </summary>
    public static AudioSource[] musicSources;
    public static AudioSource[] soundFXSources;
    public static AudioSource dialogSource;

    public static Dictionary<int, SoundEffectRequest> rejectedSoundEffectDic = new Dictionary<int, SoundEffectRequest>();
    public static float REJECTED_SOUNDEFFECT_DIC_TIME_DUMP = 3;
    public static float rejectedSoundEffectDicCurDumpTime = 3;

    public static List<SoundEffectRequest> soundEffectRequests = new List<SoundEffectRequest>();

    /// <summary>
    /// These two indices always hold 0 and 1 in some order: every swap sets the fade index to the
    /// old current index and the current index to the other one.
    /// </summary>
    static int _currentMusicSource = 0;
    static int _fadeMusicSource = 1;
    //0 is the index of the first background source, 1 is the index of the second background source
    public static int[] currentTracks;
    /// <summary>
    /// Maps a sound id to the _audioTicker value when it last started, for the
    /// minimumTimeSinceLastPlay check in Tick.
    /// </summary>
    static Dictionary<int, float> _lastPlayed;

    /// <summary>
    /// Sound effect sources that are free to use.
    /// </summary>
    static Queue<AudioSource> _availableSources;
    /// <summary>
    /// Sources playing one-shot sounds; Tick moves them back to the free queue once they stop.
    /// </summary>
    static List<AudioSource> _unavailableSources;
    /// <summary>
    /// Looping sounds, each owning its source until its Tick returns false.
    /// </summary>
    static List<SoundLoopData> _loopingSources;

    /// <summary>
    /// Sum of all dt passed to Tick, used as the clock for minimum replay intervals.
    /// </summary>
    static float _audioTicker;

	public static Transform listeningSource_T;

	public static bool initialized = false;

    /// <summary>
    /// Must run before Tick, PlayMusic or the fade methods, since it creates every AudioSource and
    /// collection they use. Tick does nothing until the initialized flag is set at the end of this
    /// method.
    /// </summary>
    public static void Init(GameObject audioObj)
    {
        audioMixer = Resources.Load<AudioMixer>("Audio/MasterMixer");

        _availableSources = new Queue<AudioSource>();
        _unavailableSources = new List<AudioSource>();
        _loopingSources = new List<SoundLoopData>();

        currentTracks = new int[] { -1, -1 };

        musicSources = new AudioSource[2];

        var matchingGroups = audioMixer.FindMatchingGroups("SoundFX");
        // Cached as the default output group for sound effects; null if the mixer has no group
        // matching "SoundFX".
        soundFxGroup = matchingGroups.Length > 0 ? matchingGroups[0] : null;

        matchingGroups = audioMixer.FindMatchingGroups("Music");

        //Setup the background music audio sources
        AudioSource newSource = audioObj.AddComponent<AudioSource>();
        newSource.outputAudioMixerGroup = matchingGroups.Length > 0 ? matchingGroups[0] : null;
        musicSources[0] = newSource;

        newSource = audioObj.AddComponent<AudioSource>();
        newSource.outputAudioMixerGroup = matchingGroups.Length > 0 ? matchingGroups[0] : null;
        musicSources[1] = newSource;

        // The dialog source gets no mixer group and stays disabled until PlayDialog enables it.
        newSource = audioObj.AddComponent<AudioSource>();
        newSource.loop = true;
        newSource.enabled = false;

        dialogSource = newSource;

        // Fixed pool of AudioData.AudioBufferSize sources; requests wait in soundEffectRequests
        // while all of them are busy.
        soundFXSources = new AudioSource[AudioData.AudioBufferSize];

        for (int i = 0; i < soundFXSources.Length; i++)
        {
            AudioSource source = audioObj.AddComponent<AudioSource>();
            soundFXSources[i] = source;

            _availableSources.Enqueue(soundFXSources[i]);
        }

        _lastPlayed = new Dictionary<int, float>();

        _audioTicker = 0;

        initialized = true;
    }

    /// <summary>
    /// Attempts to lookup an entry in the sndfx lookup table.
    /// </summary>
    /// <returns>The sound.</returns>
    /// <param name="soundType">Sound type.</param>
    static SoundFXDef LookupSoundWithEnabledClip(int soundType)
    {
        SoundFXDef sndFx;
        // Returns null when the id is missing, the definition is disabled, or it has no clip
        // paths.
        if (Data.soundFx.TryGetValue(soundType, out sndFx))
        {
            // disable flag toggles sound on/off without effecting user assigned triggers
            if ((sndFx.disable)||(sndFx.HasClips() == false))
            {
                sndFx = null;
            }
        }

        return sndFx;
    }

    static SoundFXDef LookupVoiceWithEnabledClip(int soundType)
    {
        SoundFXDef sndFx;
        if (Data.voices.TryGetValue(soundType, out sndFx))
        {
            // disable flag toggles sound on/off without effecting user assigned triggers
            if ((sndFx.disable) || (sndFx.HasClips() == false))
            {
                sndFx = null;
            }
        }

        return sndFx;
    }


    public static SoundFXDef LookupSound(int soundType)
    {
        var sndFx = LookupSoundWithEnabledClip(soundType);
        if (sndFx == null)
        {
			TinyDebug.LogError("[TinyAudio] - COULD NOT FIND SOUND wth ID:"+soundType + "IN AUDIODATA!");
            // Falls back to the definition with id 0 so a missing sound still plays something when
            // that entry exists.
            sndFx = LookupSoundWithEnabledClip(0);
            if (sndFx == null)
            {
				TinyDebug.LogError("[TinyAudio] - Could not find backup sound");
            }
        }

        return sndFx;
    }

    /// <summary>
    /// Unlike LookupSound, no fallback is tried, so callers must handle null.
    /// </summary>
    public static SoundFXDef LookupVoice(int soundType)
    {
        var sndFx = LookupVoiceWithEnabledClip(soundType);
        if (sndFx == null)
        {
            TinyDebug.LogError("[TinyAudio] - COULD NOT FIND SOUND wth ID:" + soundType + "IN AudioData(voice)!");
        }

        return sndFx;
    }

    /// <summary>
    /// Use LookupSound to get a sound.
    /// Expects trackId as a type.
    /// </summary>
    /// <returns>The sound.</returns>
    /// <param name="type">Type.</param>
    public static float PlaySound(Func<int, SoundFXDef> defGetter, int type, float pOffset = 0, float pDelta = 0, float delay = 0, Func<float, bool> loopCondition = null, Transform worldSoundSource = null, Func<float> volumeFunc = null, Func<float> pitchFunc = null, int loopCount = -1)
    {
        float clipLength = 0; 
        if (type != -1)
        {
			// defGetter selects the table to read from, for example LookupSound or LookupVoice.
			var soundData = defGetter.SafeInvoke(type);
            if (soundData != null)
            {
                // A caller value of -1 defers to the definition's own loopCount.
                int finalLoopCount= (loopCount!= -1)?loopCount:soundData.loopCount;

                // The returned clipLength is set inside this callback, so it is the clip length
                // only if the callback ran before GetClip returned (clip already cached);
                // otherwise it stays 0.
                soundData.GetClip((clip) =>
                {
                    if (TinyLogger.SanityCheck(clip != null, "TinyAudio PlaySound Null Clip"))
                    {
                        clipLength = clip.length;

                        // Starts loading the sample data; Tick keeps the request queued until the
                        // clip reports the Loaded state.
                        if (clip.loadState == AudioDataLoadState.Unloaded)
                        {
                            clip.LoadAudioData();
                        }

                        if (delay == 0 && soundData.delay != 0)
                        {
                            delay = soundData.delay;
                        }

                        var request = new SoundEffectRequest { sound = soundData, clip = clip, pitchOffset = pOffset, pitchDelta = pDelta, delay = delay, continuePlaying = loopCondition, worldSource = worldSoundSource, pitchAdjustingFunction = pitchFunc, volumeAdjustingFunction = volumeFunc, loopCount = finalLoopCount };

                        // Nothing plays here; Tick starts the request when a pooled source is
                        // free.
                        TinyAudio.soundEffectRequests.Add(request);
                    }
                });
            }
        }
        return clipLength;
    }
    /// <summary>
    /// Use LookupSound to get a soundtrack.
    /// Expects trackId as a type.
    /// Don't support duplicated background music.
    /// If you want to play the same background music that's playing, you should set forced = true.
    /// </summary>
    /// <returns>The music.</returns>
    /// <param name="trackId">Track identifier.</param>
    public static float PlayMusic(int trackId, bool crossFade = false, float crossFadeTime = -1, bool stopCurrent = true, float volume = 1f, bool forced = false, AudioClip loadedClip = null, int nextTrackId = 0, bool crossFadeNext = false, bool fadeOutCurrent= false)
    {
        float musicLength = 0; 
        if (trackId != -1)
        {
            MusicDef music;
            if (!Data.music.TryGetValue(trackId, out music))
            {
                Debug.LogError("[TinyAudio] couldn't find music data/clip: " + trackId);
            }
            else if (trackId != currentTracks[_currentMusicSource] || forced)
            {
                if (loadedClip != null)
                {
                    // A clip supplied by the caller is stored first, so GetClip uses it instead of
                    // loading from the bundle.
                    music.clip = loadedClip;
                }
                music.GetClip((musicClip) =>
                {
                    if (musicClip)
                    {
                        music.clip = musicClip;
						musicLength = musicClip.length;
						//Adjust the volume based off of the music source volume and the music's volume
						volume *= (musicVolume * music.volume);

                        if (crossFade)
                        {
                            // Swaps roles: the source that was current becomes the one faded out
                            // and the other source takes the new clip.
                            _fadeMusicSource = _currentMusicSource;
                            _currentMusicSource = _currentMusicSource == 0 ? 1 : 0;
                       

                            var lastSource = musicSources[_fadeMusicSource];
                            var newSource = musicSources[_currentMusicSource];
                         
                            //If the last source isn't playing then make it's clip null so it's not making any view advancing sound or data calls
                            if (!lastSource.isPlaying || lastSource.clip == musicClip)
                            {
                                lastSource.clip = null;
                            }
                           
                            // The fading source starts from the target volume and the new source
                            // from 0; CrossFadeMusic reads these as its start values.
                            lastSource.volume = volume;
                            newSource.volume = 0;
                            newSource.pitch = music.pitch;
                            newSource.clip = musicClip;
                            if (nextTrackId != 0)
                            {
                                
                                // Schedules the follow-up track to start after this clip's length.
                                MonoBehaviorUtility.DelayedFunction(() =>
                                {
                                    PlayMusic(nextTrackId, crossFadeNext);
                                }, musicClip.length);
                                
                            }
                            newSource.loop = music.loop;
                            newSource.Play();
                            // The old source's slot is cleared so currentTracks names only the
                            // track that is fading in.
                            currentTracks[_currentMusicSource] = trackId;
                            currentTracks[_fadeMusicSource] = -1;
                            if (crossFadeTime < 0)
                            {
                                crossFadeTime = Data.MusicCrossFadeDuration;
                            }
                            // A negative crossFadeTime means the default duration from AudioData
                            // is used.
                            MonoBehaviorUtility.StartCR(CrossFadeMusic(crossFadeTime, Data.musicFadeOut, Data.musicFadeIn, stopCurrent, volume));
                        }
                        else if(fadeOutCurrent)
                        {
                            // As in the crossfade branch, the roles are swapped so the old current
                            // source fades out while the other source takes the new clip.
                            _fadeMusicSource = _currentMusicSource;
                            _currentMusicSource = _currentMusicSource == 0 ? 1 : 0;
                            var lastSource = musicSources[_fadeMusicSource];
                            var newSource = musicSources[_currentMusicSource];

                            if (crossFadeTime < 0)
                            {
                                crossFadeTime = Data.MusicCrossFadeDuration;
                            }
                            // Only the old source fades, so the new source starts at full target
                            // volume below.
                            MonoBehaviorUtility.StartCR(FadeOutCurrentMusic(crossFadeTime, Data.musicFadeOut, Data.musicFadeIn, stopCurrent, volume));
                            
                            newSource.volume = volume;
                            newSource.pitch = music.pitch;
                            newSource.loop = music.loop;
                            newSource.clip = musicClip;
                            if (nextTrackId != 0)
                            {
                                MonoBehaviorUtility.DelayedFunction(() =>
                                {
                                    PlayMusic(nextTrackId, crossFadeNext);
                                }, musicClip.length);

                            }
                            newSource.Play();

                            currentTracks[_currentMusicSource] = trackId;
                        }
                        else
                        {
                            // No swap here: the other source is stopped and the new clip replaces
                            // whatever the current source was playing.
                            var lastSource = musicSources[_fadeMusicSource];
                            var newSource = musicSources[_currentMusicSource];

                            lastSource.Stop();

                            newSource.volume = volume;
                            newSource.pitch = music.pitch;
                            newSource.loop = music.loop;
                            newSource.clip = musicClip;
                            if (nextTrackId != 0)
                            {
                                MonoBehaviorUtility.DelayedFunction(() =>
                                {
                                    PlayMusic(nextTrackId, crossFadeNext);
                                }, musicClip.length);

                            }
                            newSource.Play();

                            currentTracks[_currentMusicSource] = trackId;
                        }
                    }
                });
            }
        }
        return musicLength;
    }

	/// <summary>
	/// Swaps the roles of the two music sources and fades back to the one that was previously
	/// fading out, restarting it if it had stopped. With stopCurrent the outgoing source is stopped
	/// at once; otherwise it is made to play so it can fade out.
	/// </summary>
	public static void CrossFadeBack(float crossFadeTime = -1, bool stopCurrent = false)
	{
        if (crossFadeTime < 0)
        {
            crossFadeTime = Data.MusicCrossFadeDuration;
        }
        _fadeMusicSource = _currentMusicSource;
		_currentMusicSource = _currentMusicSource == 0 ? 1 : 0;

        if (!musicSources[_currentMusicSource].isPlaying)
            musicSources[_currentMusicSource].Play();
        if (stopCurrent)
        {
            if (musicSources[_fadeMusicSource].isPlaying)
                musicSources[_fadeMusicSource].Stop();
        }
        else
            if (!musicSources [_fadeMusicSource].isPlaying)
            musicSources [_fadeMusicSource].Play ();


        // Fades toward musicVolume rather than a track-specific volume.
        MonoBehaviorUtility.StartCR(CrossFadeMusic(crossFadeTime, Data.musicFadeOut, Data.musicFadeIn, true, musicVolume));
	}

    /// <summary>
    /// Runs for time seconds of frame time, fading the current source from its present volume to
    /// volume and the fade source to 0. Progress is clamped to 0..1 and passed through each curve,
    /// or used directly when a curve is null or has no keys. With time 2 and linear curves, after 1
    /// s the new source is halfway between its start volume and volume. LerpUnclamped lets curve
    /// values outside 0..1 overshoot or undershoot the end volumes.
    /// </summary>
    public static IEnumerator CrossFadeMusic(float time, AnimationCurve outCurve, AnimationCurve inCurve, bool stopCurrent = true, float volume = 1f)
    {
        float i = 0;

        float curVolume = musicSources[_currentMusicSource].volume;
        float pastVolume = musicSources[_fadeMusicSource].volume;


        while (i < time)
        {
            i += Time.deltaTime;

            var progress = Mathf.Clamp01(i / time);

            var outVal = outCurve != null && outCurve.length > 0 ? outCurve.Evaluate(progress) : progress;
            var inVal = inCurve != null && inCurve.length > 0 ? inCurve.Evaluate(progress) : progress;

            musicSources[_currentMusicSource].volume = Mathf.LerpUnclamped(curVolume, volume, inVal);
            musicSources[_fadeMusicSource].volume = Mathf.LerpUnclamped(pastVolume, 0f, outVal);

            yield return null;

        }

        // With time 0 or less the loop never runs, so the volumes are left as set and only this
        // stop happens.
        if (stopCurrent)
            musicSources[_fadeMusicSource].Stop();
    }
    /// <summary>
    /// Same timing as CrossFadeMusic but only the fade source changes; inCurve and volume are not
    /// read.
    /// </summary>
    public static IEnumerator FadeOutCurrentMusic(float time, AnimationCurve outCurve, AnimationCurve inCurve, bool stopCurrent = true, float volume = 1f)
    {
        float i = 0;

        float pastVolume = musicSources[_fadeMusicSource].volume;


        while (i < time)
        {
            i += Time.deltaTime;

            var progress = Mathf.Clamp01(i / time);

            var outVal = outCurve != null && outCurve.length > 0 ? outCurve.Evaluate(progress) : progress;

            musicSources[_fadeMusicSource].volume = Mathf.LerpUnclamped(pastVolume, 0f, outVal);

            yield return null;

        }

        if (stopCurrent)
            musicSources[_fadeMusicSource].Stop();
    }
    /// <summary>
    /// Fades the current source from musicVolume to 0 along outCurve, then stops it.
    /// </summary>
    public static IEnumerator FadeOutMusic(float time, AnimationCurve outCurve)
    {
        float i = 0;

        while (i < time)
        {
            i += Time.deltaTime;

            var progress = Mathf.Clamp01(i / time);

            var outVal = outCurve != null && outCurve.length > 0 ? outCurve.Evaluate(progress) : progress;

            musicSources[_currentMusicSource].volume = Mathf.LerpUnclamped(musicVolume, 0f, outVal);
            yield return null;

        }

		musicSources[_currentMusicSource].Stop();
    }

    public static void FadeOutMusic()
    {
        // The other source is stopped first so only the current source is audible during the fade.
        musicSources[_fadeMusicSource].Stop();
        MonoBehaviorUtility.StartCR(FadeOutMusic(Data.MusicCrossFadeDuration, Data.musicFadeOut));
    }

    public static void FadeOutMusic(float duration)
    {
		musicSources[_fadeMusicSource].Stop();
        MonoBehaviorUtility.StartCR(FadeOutMusic(duration, Data.musicFadeOut));
    }

    public static void StopMusic()
    {
        // Both slots are reset to -1, so the next PlayMusic call with any track id is not skipped
        // as a repeat.
        currentTracks[0] = currentTracks[1] = -1;

        musicSources[0].Stop();
        musicSources[1].Stop();
    }

    static float _sfxVolume;
	/// <summary>
	/// The stored value is also read by DistanceVolume, so playing and future effects follow it,
	/// not just the sources set here.
	/// </summary>
	public static float SFXVolume
	{
		get { return _sfxVolume; }
		set
		{
            _sfxVolume = value;

            if (soundFXSources != null)
            {
                for (int i = 0; i < soundFXSources.Length; ++i)
                {
                    soundFXSources[i].volume = _sfxVolume;
                }
            }

            if (dialogSource != null)
            {
                dialogSource.volume = _sfxVolume;
            }
		}
	}

    static float musicVolume;
	/// <summary>
	/// Reapplies volume to both music sources, scaling by each track's own volume; a source whose
	/// track id is -1 or unknown uses a track volume of 1.
	/// </summary>
	public static float MusicVolume
	{
		get { return musicVolume; }
		set
		{
            musicVolume = value;

            if (musicSources != null)
            {
                for (int i = 0; i < musicSources.Length; ++i)
                {
                    float volume = 1;
                    var trackId = currentTracks[i];
                    MusicDef music = null;
                    if (Data.music.TryGetValue(trackId, out music))
                    {
                        volume = music.volume;
                    }
                    musicSources[i].volume = musicVolume * volume;
                }
            }
		}
	}

	/// <summary>
	/// Returns baseVol times the effects volume, scaled by distance when t is given. Distance is
	/// measured in the XY plane only. Full volume within fallOffMinRadius, 0 at fallOffMaxRadius or
	/// beyond, linear in between; with min 7, max 10 and distance 8.5, the factor is 1 - 1.5/3 =
	/// 0.5. When t is not null, listeningSource_T must be assigned.
	/// </summary>
	public static float DistanceVolume(Transform t, float baseVol)
	{
		float v = baseVol * _sfxVolume;
		if (t != null)
		{
			float dist = Vector2.Distance((Vector2)t.position, (Vector2)listeningSource_T.position);
			if (dist < Data.fallOffMaxRadius)
			{
				if (dist > Data.fallOffMinRadius)
				{
					v = baseVol * _sfxVolume * (1f - (dist - Data.fallOffMinRadius)/(Data.fallOffMaxRadius-Data.fallOffMinRadius));
				}
			}
			else
			{
				v = 0;
			}
		}
		return v;
	}

	/// <summary>
	/// Dialog ids are looked up in the sound effect table, so they get LookupSound's fallback to id
	/// 0.
	/// </summary>
	public static void PlayDialog (int dialogType)
	{
        if (TinyLogger.SanityCheck(dialogSource, "Audio Init - dialogSource is not defined"))
        {
            var dialogSound = LookupSound(dialogType);
            if (dialogSound != null)
            {
                dialogSound.GetClip((dialogClip) =>
                {
                    if (TinyLogger.SanityCheck(dialogClip, "Failed to load clip for dialog playing"))
                    {
                        dialogSource.clip = dialogClip;
                        // Passing null skips distance falloff, so dialog plays at the definition
                        // volume times the effects volume.
                        dialogSource.volume = DistanceVolume(null, dialogSound.volume);
                        dialogSource.enabled = true;
                        dialogSource.Play();
                    }
                });
            }
        }
	}

	public static void StopDialog()
	{
        if (TinyLogger.SanityCheck(dialogSource, "Audio Init - dialogSource is not defined"))
        {
            dialogSource.Stop();
            // Disabling again matches the state Init leaves the dialog source in.
            dialogSource.enabled = false;
        }
	}

    public static void PlaySounds (List<DelayedSoundFX> sounds)
    {
        if (sounds != null && sounds.Count > 0)
        {
            for (int i = 0; i < sounds.Count; ++i)
            {
				// Every entry uses the sound effect table and its own delay, with default pitch
				// and no looping.
				var defGetter = (Func<int,SoundFXDef>)LookupSound;
                var sound = sounds [i];
                PlaySound(defGetter, sound.sound, delay:sound.delay);
            }
        }
    }

    /// <summary>
    /// If there are any sfx requests, finds an available audio source to play them
    /// Handles sounds that can loop as well
    /// </summary>
    /// <param name="dt">Dt.</param>
    public static void Tick(float dt)
    {
        // All pools are null before Init, so ticking earlier would fail.
        if (!initialized)
        {
            return;
        }
        _audioTicker += dt;

        if (soundEffectRequests.Count > 0)
        {
            // Removal uses RemoveAt followed by i-- so the next request moves into the current
            // index and is not skipped.
            for (var i = 0; i < soundEffectRequests.Count; i++)
            {
                var request = soundEffectRequests[i];
                // Requests whose clip data is still loading, or that find no free source, stay
                // queued and are retried next Tick.
                if (request.clip.loadState == AudioDataLoadState.Loaded)
                {
                    if (_availableSources.Count > 0)
                    {
                        float lastPlayed;
                        // An id never played before counts as last played at ticker time 0.
                        if (!_lastPlayed.TryGetValue(request.sound.soundId, out lastPlayed))
                            _lastPlayed[request.sound.soundId] = 0;

                        var timeSinceLastPlay = _audioTicker - lastPlayed;
                        // A request arriving sooner than minimumTimeSinceLastPlay after the last
                        // start is removed below without playing.
                        if (timeSinceLastPlay >= request.sound.minimumTimeSinceLastPlay)
                        {
                            var source = _availableSources.Dequeue();
                            AudioMixerGroup mixerGroup = null;
                            if (request.sound.mixerGroup != "SoundFX")
                            {
                                var matchingGroups = audioMixer.FindMatchingGroups(request.sound.mixerGroup);
                                mixerGroup = matchingGroups.Length > 0 ? matchingGroups[0] : soundFxGroup;
                            }
                            else
                            {
                                mixerGroup = soundFxGroup;
                            }
                            // A loop condition or a positive loop count makes the request a
                            // SoundLoopData, whose constructor starts playback on the source.
                            if (request.continuePlaying != null||request.loopCount>0)
                            {
                                var loopData = new SoundLoopData(source, request.clip, request.sound.volume, request.Pitch, request.pitchDelta, request.continuePlaying, request.worldSource, request.volumeAdjustingFunction, request.pitchAdjustingFunction, request.loopCount);
                                loopData.mixerGroup = mixerGroup;
                                _loopingSources.Add(loopData);
                            }
                            else
                            {
                                _unavailableSources.Add(source);
                                // One-shot volume is set once here from the world position at
                                // start.
                                source.volume = DistanceVolume(request.worldSource, request.sound.volume);
                                source.pitch = request.Pitch;
                                source.clip = request.clip;
                                source.outputAudioMixerGroup = mixerGroup;
                                source.loop = false;
                                if (request.delay > 0)
                                {
                                    source.PlayDelayed(request.delay);
                                }
                                else
                                {
                                    source.Play();
                                }
                            }
                            // Recorded only when a sound actually starts, so dropped requests do
                            // not delay later ones.
                            _lastPlayed[request.sound.soundId] = _audioTicker; //set/update the last played time for this sound ID
                        }
                        soundEffectRequests.RemoveAt(i);
                        i--;
                    }
                }
            }
            
        }

        //These have to be played out, then voided
        for (int i = 0; i < _unavailableSources.Count; i++)
        {
            // One-shot sources go back to the free queue once they stop playing.
            if (!_unavailableSources[i].isPlaying)
            {
                _availableSources.Enqueue(_unavailableSources[i]);
                _unavailableSources.RemoveAt(i);
                i--;
            }
        }

        for (int i = 0; i < _loopingSources.Count; i++)
        {
            // SoundLoopData.Tick updates volume and pitch and stops the source itself before
            // returning false, so the source can be reused directly.
            if (!_loopingSources[i].Tick(dt))
            {
                _availableSources.Enqueue(_loopingSources[i].source);
                _loopingSources.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Transitions to low pass snapshot with Data.toLowPassTime as the transition time
    /// </summary>
    public static void TransitionToLowPass()
    {
        TransitionToSnapshot(LOW_PASS_SNAPSHOT, Data.toLowPassTime);
    }

    /// <summary>
    /// Transitions to the main snapshot with the Data.toMainTime as the transition time.
    /// </summary>
    public static void TransitionToMain()
    {
        TransitionToSnapshot(MAIN_SNAPSHOT, Data.toMainTime);
    }

    /// <summary>
    /// Transitions to the desired snapshot
    /// </summary>
    /// <param name="snapshotName">Snapshot name.</param>
    /// <param name="transitionTime">Transition time.</param>
    public static void TransitionToSnapshot(string snapshotName, float transitionTime = 1)
    {
        // Logs instead of throwing when the mixer has no snapshot with that name.
        var snapshot = audioMixer.FindSnapshot(snapshotName);
        if (snapshot != null)
        {
            snapshot.TransitionTo(transitionTime);
        }
        else
        {
            Debug.LogError("[TinyAudio] ==>  Cound not find snapshot of name " + snapshotName);
        }
    }
}
