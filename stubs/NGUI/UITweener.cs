// Stand-in for NGUI's UITweener (the UI library, not the library itself): runs a value from 0 to 1 over a duration, once, looping or back and forth.
using System.Collections.Generic;
using UnityEngine;

public abstract partial class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public static UITweener current;
    public Style style = Style.Once;
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
    public bool ignoreTimeScale = true;
    public float delay;
    public float duration = 1f;
    public int tweenGroup;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float mFactor;
    float mDelayLeft;
    int mDirection = 1;

    /// <summary>Where the tween is, 0 at the start and 1 at the end.</summary>
    public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); Sample(mFactor, false); } }
    /// <summary>
    /// This is an int, 1 forward and -1 in reverse, where NGUI gives an AnimationOrTween.Direction
    /// value.
    /// </summary>
    public int direction { get { return mDirection; } }

    protected virtual void Start() { mDelayLeft = delay; }

    protected virtual void Update()
    {
        float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (mDelayLeft > 0f) { mDelayLeft -= dt; return; }
        float step = duration > 0f ? dt / duration : 1f;
        mFactor += step * mDirection;
        bool finished = false;
        if (style == Style.Loop) { if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor); }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f) { mFactor = 2f - mFactor; mDirection = -1; }
            else if (mFactor < 0f) { mFactor = -mFactor; mDirection = 1; }
        }
        else if (mFactor >= 1f || mFactor <= 0f) { mFactor = Mathf.Clamp01(mFactor); finished = true; }
        Sample(mFactor, finished);
        if (finished)
        {
            enabled = false;
            current = this;
            try { EventDelegate.Execute(onFinished); }
            finally { current = null; }
        }
    }

    public void Sample(float factor, bool isFinished)
    {
        float v = animationCurve != null ? animationCurve.Evaluate(Mathf.Clamp01(factor)) : factor;
        OnUpdate(v, isFinished);
    }

    public void ResetToBeginning()
    {
        mFactor = mDirection < 0 ? 1f : 0f;
        mDelayLeft = delay;
        Sample(mFactor, false);
    }

    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }
    /// <summary>
    /// Sets the direction and enables the tween. NGUI's Play also runs one Update at once, but here
    /// the first step waits for the next frame.
    /// </summary>
    public void Play(bool forward)
    {
        mDirection = forward ? 1 : -1;
        enabled = true;
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    // Listeners of the tween's end added and removed one by one.
    public void AddOnFinished(EventDelegate del) { onFinished.Add(del); }
    public void RemoveOnFinished(EventDelegate del) { onFinished.Remove(del); }
}
