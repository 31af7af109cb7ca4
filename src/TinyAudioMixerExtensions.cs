/*
 * Sets and reads AudioMixer float parameters as linear volume, converting to and from decibels
 * with the float extensions LinearToDBVolume and DBToLinearVolume.
 */
using UnityEngine.Audio;

public static class TinyAudioMixerExtensions
{
    public static void SetVolumeLinear(this AudioMixer audioMixer, string paramName, float linearVol)
    {
        audioMixer.SetFloat(paramName, linearVol.LinearToDBVolume());
    }

    public static float GetVolumeLinear(this AudioMixer audioMixer, string paramName)
    {
        float dbValue;
        audioMixer.GetFloat(paramName, out dbValue);
        return dbValue.DBToLinearVolume();
    }
}
