using UnityEngine;

/// <summary>
/// The easing curves the UI shares, each running from 0 to 1 over a time of 0 to 1.
/// </summary>
[System.Serializable]
public class TinyUICurves
{
    public AnimationCurve transIn = new AnimationCurve(new Keyframe(0f, 0f, 0f, 2f), new Keyframe(1f, 1f, 0f, 0f));
    public AnimationCurve transOut = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 1f, 2f, 0f));
    public AnimationCurve fastToSlow = new AnimationCurve(new Keyframe(0f, 0f, 0f, 2f), new Keyframe(1f, 1f, 0f, 0f));
    public AnimationCurve reallyFastToSlow = new AnimationCurve(new Keyframe(0f, 0f, 0f, 4f), new Keyframe(1f, 1f, 0f, 0f));
    public AnimationCurve slowToFast = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 1f, 2f, 0f));
    public AnimationCurve hugeOverShoot = new AnimationCurve(new Keyframe(0f, 0f, 0f, 5f), new Keyframe(0.6f, 1.25f, 0f, 0f), new Keyframe(1f, 1f, 0f, 0f));
}
