using System;

/// <summary>
/// A sound effect to play after a delay, as TinyAudio.PlaySounds takes them.
/// </summary>
[Serializable]
public class DelayedSoundFX
{
    public int sound;
    public float delay;
}
