using System;
using UnityEngine;

/// <summary>
/// A sound effect waiting for its clip to load; TinyAudio plays it on the first update after the
/// clip is loaded.
/// </summary>
public class SoundEffectRequest
{
    public SoundFXDef sound;
    public AudioClip clip;
    public float pitchOffset;
    /// <summary>
    /// How much a looping sound's pitch rises with each pass of the clip.
    /// </summary>
    public float pitchDelta;
    public float delay;
    public Func<float, bool> continuePlaying;
    public Transform worldSource;
    public Func<float> pitchAdjustingFunction;
    public Func<float> volumeAdjustingFunction;
    public int loopCount;

    /// <summary>
    /// The definition's pitch moved by the caller's offset and by a random amount within the
    /// definition's pitch variance.
    /// </summary>
    public float Pitch
    {
        get { return sound.pitch + pitchOffset + UnityEngine.Random.Range(-sound.pitchVariance, sound.pitchVariance); }
    }
}
