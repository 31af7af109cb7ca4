using System.Collections;
using UnityEngine;
using System;
using PRIDALIN.ArenaStars;

//handy coroutines for attaching to start time via GAME
public static class UICoroutines
{
    /// <summary>
    /// The start colour is applied before the delay so the label shows it while waiting; a zero or
    /// negative time leaves it at the start colour without animating.
    /// </summary>
    public static IEnumerator Tint(UILabel label, Color startColor, Color endColor, float time, AnimationCurve animCurve = null, float startDelay = 0f)
    {
        label.color = startColor;

        if (startDelay > 0)
        {
            yield return new WaitForSeconds(startDelay);
        }

        float currentTime = 0;
        while (currentTime < time)
        {
            //this is a global UI time ignoring Time.scale
            currentTime += MonoBehaviorUtility.dt;
            var progress = Mathf.Clamp01(currentTime/time);
            // An empty curve counts as no curve, giving linear progress; curve values outside 0 to
            // 1 overshoot because the lerp is unclamped.
            var animVal = animCurve != null && animCurve.length > 0 ? animCurve.Evaluate(progress) : progress;
            label.color = Color.LerpUnclamped(startColor, endColor, animVal);

            yield return null;
        }
    }

    public static IEnumerator Tint(UISprite sprite, Color startColor, Color endColor, float time, AnimationCurve animCurve = null, float startDelay = 0f)
    {
        sprite.color = startColor;

        if (startDelay > 0)
        {
            yield return new WaitForSeconds(startDelay);
        }

        float currentTime = 0;
        while (currentTime < time)
        {
            //this is a global UI time ignoring Time.scale
            currentTime += MonoBehaviorUtility.dt;
            float progress = Mathf.Clamp01(currentTime/time);
            float animVal = animCurve != null && animCurve.length > 0 ? animCurve.Evaluate(progress) : progress;
            sprite.color = Color.LerpUnclamped(startColor, endColor, animVal);

            yield return null;
        }
    }

    /// <summary>
    /// Each pass takes the given time; odd passes fade from start to end, even passes fade between
    /// the complements, e.g. 0.2 to 1 then 0.8 to 0.
    /// </summary>
    public static IEnumerator FlickerAlpha(UISprite sprite, float startAlpha, float endAlpha, float time, int count, Action onFinished = null)
    {
        int iterations = count;
        int dir = 1;
        float curAlphaStart = startAlpha;
        float curAlphaEnd = endAlpha;
        while (iterations > 0)
        {
            if (dir == 1)
            {
                curAlphaStart = startAlpha;
                curAlphaEnd = endAlpha;
            }
            else
            {
                curAlphaStart = 1 - startAlpha;
                curAlphaEnd = 1 - endAlpha;
            }
            yield return TinyCR.Fade(a => sprite.alpha = a, curAlphaStart, curAlphaEnd, time);
            dir = -dir;
            iterations--;
        }
        // Always ends at endAlpha whatever the last pass was; a count of zero or less just sets it
        // at once.
        sprite.alpha = endAlpha;
        if (onFinished != null)
        {
            onFinished();
        }
    }

    //
    //start should always be a bounding box that allows the starting position
    //to be fully visible, fully clipped, or anywhere in between
    //
    /// <summary>
    /// Adjusts a UISprite's size over time
    /// </summary>
    /// <param name="sprite">UI Sprite to modify the size</param>
    /// <param name="start">x,y positions of UI Sprite to start size change</param>
    /// <param name="end">x,y positions of UI Sprite to end size change</param>
    /// <param name="time">Timing in seconds between the UI Sprite size change</param>
    /// <param name="hideWhenFinished">Should the GameObject be disabled once the size change is complete?</param>
    /// <param name="startDelay">The amount of time till to wait until the size change begins</param>
    /// <param name="finishAction">Optional event called once the size change is complete and GameObject disabled</param>
    /// <returns></returns>
    public static IEnumerator SizeChange(UISprite sprite, Vector2 start, Vector2 end, float time, AnimationCurve animCurve = null, bool hideWhenFinished = false, float startDelay = 0f, Action finishAction = null)
    {
        // Sizes are truncated to whole pixels each step.
        sprite.SetDimensions((int)start.x, (int)start.y);

        if (startDelay > 0)
        {
            yield return new WaitForSeconds(startDelay);
        }

        float currentTime = 0;
        while (currentTime < time)
        {
            // Unlike the tints, this follows Time.deltaTime, so it pauses when the time scale is
            // zero.
            currentTime += Time.deltaTime;
            float progress = Mathf.Clamp01(currentTime/time);
            float animVal = animCurve != null && animCurve.length > 0 ? animCurve.Evaluate(progress) : progress;
            float x = start.x + (end.x - start.x)*animVal;
            float y = start.y + (end.y - start.y)*animVal;
            sprite.SetDimensions((int)x, (int)y);
            
            yield return null;
        }

        // The sprite may have been destroyed during the animation, so it is checked before being
        // hidden.
        if(sprite != null && hideWhenFinished)
        {
            sprite.gameObject.SetActive(false);
        }

        if (finishAction != null)
        {
            finishAction();
        }
    }
}
