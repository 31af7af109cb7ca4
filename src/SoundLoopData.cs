using System;
using UnityEngine;

/// <summary>
/// Holds information about an audio source and if it should loop and the condition for looping.
/// audio sources
/// </summary>
public class SoundLoopData
{
    public AudioSource source;
    public AudioClip clip;
    /// <summary>
    /// Getting the length of a song every update tick can get pretty expensive, so we save it that here and only at construction.
    /// </summary>
    public float clipLength;
    public float runningTime;
    public float basePitch;
    public float pitchDelta;
    public float volume;
    //If the clip loops we need to know when to stop.
    public Func<float, bool> continuePlaying;
    public Transform worldSource;
    public Func<float> volumeAdjustingFunction;
    public Func<float> pitchAdjustingFunction;
    public UnityEngine.Audio.AudioMixerGroup mixerGroup;

    /// <summary>
    /// What the current play count is. Equivalent of doing Audiosource.loop=true
    /// </summary>
    public int curPlayCount;
    /// <summary>
    /// The amount of times the sound effect is to play. If you pass -1 here it plays endlessly.
    /// </summary>
    public int playCount;

    public SoundLoopData(AudioSource srce, AudioClip clp, float vol, float bPitch, float pDelta, Func<float, bool> cont, Transform wSource, Func<float> volFunc, Func<float> pitFunc, int loopCount = -1)
    {
        volume = vol;
        runningTime = 0f;
        source = srce;
        clip = clp;
        basePitch = bPitch;
        pitchDelta = pDelta;
        continuePlaying = cont;
        worldSource = wSource;
        volumeAdjustingFunction = volFunc;
        pitchAdjustingFunction = pitFunc;
        //Used with playCount
        curPlayCount = 0;
        playCount = loopCount;
        Play();
    }

    /// <summary>
    /// Calculates the pitch for this sound loop data object
    /// </summary>
    /// <returns>The pitch.</returns>
    public float CurrentPitch()
    {
        if (pitchAdjustingFunction !=null)
        {
            return pitchAdjustingFunction();
        }

        // With no pitch function, pitch rises by pitchDelta once per completed pass of the clip;
        // e.g. base 1, delta 0.1, runningTime 5 s over a 2 s clip at pitch 1 gives 1 + 0.1*2 =
        // 1.2. Elapsed time is scaled by the source pitch, since pitch sets the playback speed.
        return basePitch + (pitchDelta * Mathf.Floor(runningTime * Mathf.Abs(source.pitch) / clip.length));
    }

    /// <summary>
    /// Keeps the sound effect playing. Returns false if the sound clip is done playing, or if we dont keep playing when the loop condition is met.
    /// </summary>
    /// <returns><c>true</c>, if tick was ed, <c>false</c> otherwise.</returns>
    /// <param name="dt">Dt.</param>
    public bool Tick(float dt)
    {
        runningTime += dt;
        if (volumeAdjustingFunction != null) {
            source.volume = volumeAdjustingFunction () * TinyAudio.SFXVolume;
        } else {
            source.volume = TinyAudio.DistanceVolume (worldSource, volume);
        }
        // A positive playCount takes priority over continuePlaying; the condition is only
        // consulted when playCount is zero or negative.
        if (playCount > 0)
        {
            // Counts passes by elapsed time rather than by the source, because the source loops on
            // its own and never reports an end.
            if (runningTime > clipLength * (curPlayCount + 1))
            {
                // Comparing against the total length of the passes so far keeps the overshoot, so
                // passes don't drift later each loop.
                curPlayCount++;
                if (curPlayCount >= playCount)
                {
                    Stop();
                    return false;
                }
            }
        }
        else if (continuePlaying == null || continuePlaying(runningTime) == false)
        {
            Stop();
            return false;
        }
        

        // Pitch is set after the stop checks so a finished source is not touched again.
        source.pitch = CurrentPitch();
        return true;
    }

    /// <summary>
    /// Plays this sound loop.
    /// </summary>
    void Play()
    {
        source.clip = clip;
        // Looping is always left to the source; Tick decides when to stop it.
        source.loop = true;
        if (pitchAdjustingFunction != null) {
            source.pitch = pitchAdjustingFunction ();
        } else {
            source.pitch = basePitch;
        }
        if (volumeAdjustingFunction != null) {
            source.volume = volumeAdjustingFunction();
        } else {
            source.volume = TinyAudio.DistanceVolume (worldSource, volume);
        }
        // clipLength is read once here; Tick compares runningTime against it each frame.
        clipLength = clip.length;
        source.Play();
    }

    /// <summary>
    /// Stops this loop sound.
    /// </summary>
    void Stop()
    {
        source.Stop();
    }
}
