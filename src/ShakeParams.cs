using UnityEngine;

/// <summary>
/// A shake for TinyCR.Shake: how long, how far it turns and moves (scaled over the shake by the
/// curves), whether it turns on z only, and whether it eases towards each new offset.
/// </summary>
[System.Serializable]
public class ShakeParams
{
    public float time = 0.3f;
    public float startDelay;
    public float shakeAmount = 5f;
    public float posShakeAmount;
    public AnimationCurve rotateCurve;
    public AnimationCurve positionCurve;
    public bool shakeOnZAxis = true;
    public bool smoothShake;
    public float smoothAmount = 20f;
    public float posSmoothTime = 0.05f;
}
