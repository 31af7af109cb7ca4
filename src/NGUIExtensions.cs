using System.Collections;
using PRIDALIN.ArenaStars;
using UnityEngine;
using System;

public static class NGUIExtensions
{
    public static void InstaCenterOn(this UIScrollView scrollView, Transform transform, float yOffset = 0f)
    {
        var bounds = scrollView.transform.TransformBounds(scrollView.bounds);
        float scrollViewCenterY = bounds.center.y;
        float scrollViewMin = bounds.min.y;
        float scrollViewMax = bounds.max.y;
        float targetCenterY = transform.position.y;
        // The offset is pushed away from the centre, upward for targets above it and downward for
        // targets below.
        yOffset = yOffset*(targetCenterY > scrollViewCenterY ? 1 : -1);
        targetCenterY = targetCenterY + yOffset;
        // Maps the target height to 0..1 across the view bounds; a view of zero height divides by
        // zero.
        float val = Mathf.Clamp01((targetCenterY - scrollViewMin)/(scrollViewMax - scrollViewMin));
        if (scrollView.verticalScrollBar != null)
        {
            // The scroll bar value is inverted because 0 is its top and the computed value grows
            // upward.
            scrollView.verticalScrollBar.Set(1f - val, true);
        }
    }

    /// <summary>
    /// Centres the child at once: CenterOn starts the panel's spring, made so stiff that it
    /// arrives on its next update, which reports it finished as a spring does.
    /// </summary>
    public static void InstaCenterOn(this UICenterOnChild centerOnChild, Transform target)
    {
        centerOnChild.CenterOn(target);
        UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(centerOnChild.gameObject);
        SpringPanel spring = scrollView != null ? scrollView.GetComponent<SpringPanel>() : null;
        if (spring != null)
        {
            spring.strength = 100000f;
        }
    }

    //
    //Let the animation play then remove the event; this implies oneShot but ensures the wait unsubscribes after waiting
    //
    public static IEnumerator RunLetterTweenCR(this TweenLetters letterTween)
    {
        bool finished = false;
        EventDelegate ed = new EventDelegate(() => finished = true);
        // The delegate is one-shot and also removed after waiting, so it is unsubscribed even if
        // the tween finishes some other way.
        ed.oneShot = true;
        letterTween.AddOnFinished(ed);
        // Plays in reverse from its start point, then the object is disabled once the tween ends.
        letterTween.PlayReverse();
        letterTween.ResetToBeginning();

        while (!finished)
            yield return null;

        letterTween.RemoveOnFinished(ed);
        letterTween.gameObject.SetActive(false);
    }

    public static Vector2 GetMidLeft(this UIWidget Target)
    {
        // Corners run bottom-left, top-left, top-right, bottom-right, which these midpoints rely
        // on.
        Vector3[] corners = Target.worldCorners;
        Vector3 midLeft = (corners[0] + corners[1])*0.5f;
        return midLeft;
    }

    public static Vector2 GetMidRight(this UIWidget Target)
    {
        Vector3[] corners = Target.worldCorners;
        Vector3 midRight = (corners[2] + corners[3])*0.5f;
        return midRight;
    }

    public static Vector2 GetMidBottom(this UIWidget Target)
    {
        Vector3[] corners = Target.worldCorners;
        Vector3 midBottom = (corners[0] + corners[3])*0.5f;
        return midBottom;
    }

    public static Vector2 GetMidTop(this UIWidget Target)
    {
        Vector3[] corners = Target.worldCorners;
        Vector3 midTop = (corners[1] + corners[2])*0.5f;
        return midTop;
    }

    public static Vector2 GetWorldSize(this UIWidget Target)
    {
        Vector3[] corners = Target.worldCorners;
        Vector2 size = new Vector2(corners[2].x - corners[1].x, corners[1].y - corners[0].y);
        return size;
    }

    public static Bounds WorldBounds(this UIWidget Target)
    {
        return new Bounds(Target.worldCenter, Target.GetWorldSize());
    }

    /// <summary>
    /// Sets the active state for each UISprite in array
    /// </summary>
    /// <param name="array">UISprite array to set state</param>
    /// <param name="activeState">active state to set</param>
    public static void SetActive(this UISprite[] array, bool activeState)
    {
        for (int i = 0; i < array.Length; i++)
        {
            array[i].gameObject.SetActive(activeState);
        }
    }

    /// <summary>
    /// Touches at most count sprites and never indexes past the array.
    /// </summary>
    public static void SetActive(this UISprite[] array, int count, bool activeState)
    {
        for (int i = 0; i < array.Length && i < count; i++)
        {
            array[i].gameObject.SetActive(activeState);
        }
    }

    public static void SetAlpha(this UISprite[] array, float alpha)
    {
        for (int i = 0; i < array.Length; i++)
        {
            array[i].alpha = alpha;
        }
    }

    /// <summary>
    /// Fades only sprites active in the hierarchy and returns only the last started coroutine, or
    /// null when none were active.
    /// </summary>
    public static Coroutine FadeActive(this UISprite[] array, float from, float to, float time)
    {
        Coroutine lastCR = null;
        for (int i = 0; i < array.Length; i++)
        {
            var thisSprite = array[i];
            if (thisSprite.gameObject.activeInHierarchy)
            {
                lastCR = MonoBehaviorUtility.StartCR(TinyCR.Fade(alpha => thisSprite.alpha = alpha, from, to, time));
            }
        }

        return lastCR;
    }

    public static void SnapColliderToFinalBounds(this UIScrollView sv, UIWidget widget, BoxCollider2D box)
    {
        Bounds finalBounds = sv.bounds;
        box.transform.localPosition = finalBounds.center;
        box.size = finalBounds.size;
        widget.SetDimensions((int)finalBounds.size.x, (int)finalBounds.size.y);
    }

    public static void BeforePopulate(this UIScrollView sv, UIWidget widget, BoxCollider2D box)
    {
        sv.RestrictWithinBounds(true);
        sv.ResetPosition();
        if (widget != null)
        {
            widget.SetDimensions(0, 0);
        }

        box.size = Vector3.zero;
    }

    /// <summary>
    /// The grid is disabled before being laid out once by hand, and bounds are restricted before
    /// reading them so the collider matches the final content.
    /// </summary>
    public static void AfterPopulate(this UIScrollView sv, UIGrid grid, UIWidget widget, BoxCollider2D box)
    {
        grid.enabled = false;
        grid.Reposition();
        sv.RestrictWithinBounds(true);
        Bounds finalBounds = sv.bounds;
        sv.SnapColliderToFinalBounds(widget, box);
        sv.ResetPosition();
        sv.UpdatePosition();
    }

    /// <summary>
    /// Smoothly changes UISprite.fillAmount.
    /// </summary>
    /// <param name="main">UISprite to alter fillAmount value</param>
    /// <param name="target">target fillAmount for UISprite</param>
    /// <param name="currentVelocity">contains target change values per second for smooth counting</param>
    /// <param name="smoothingTime">time in seconds for value transition</param>
    public static void SmoothFillTo(this UISprite main, float target, ref float currentVelocity, float smoothingTime)
    {
        float sourceValue = main.fillAmount;
        if (float.IsNaN(sourceValue))
        {
            sourceValue = 0f;
        }

        if (float.IsNaN(target))
        {
            target = 0f;
        }

        float valueSmooth = Mathf.Clamp01(sourceValue.SmoothTo(target, ref currentVelocity, smoothingTime));
        if (float.IsNaN(valueSmooth))
        {
            valueSmooth = 0f;
        }

        
        main.fillAmount = valueSmooth;

    }

    /// <summary>
    /// A zero or negative smoothing time jumps straight to the target; equal values skip SmoothDamp
    /// and leave velocity untouched.
    /// </summary>
    public static float SmoothTo(this float current, float target, ref float velocity, float smoothingTime)
    {
        if (float.IsNaN(current))
        {
            current = 0f;
        }

        if (float.IsNaN(target))
        {
            target = 0f;
        }


        float finalValue = current;
        if (smoothingTime <= 0)
        {
            finalValue = target;
        }
        else if (!current.Equals(target))
        {
            finalValue = Mathf.SmoothDamp(current, target, ref velocity, smoothingTime);
        }
        return finalValue;
    }

    /// <summary>
    /// Eases a whole number (a widget's size) towards the target as the float version does,
    /// keeping its velocity between calls.
    /// </summary>
    public static float SmoothTo(this int current, float target, ref float velocity, float smoothingTime)
    {
        return ((float)current).SmoothTo(target, ref velocity, smoothingTime);
    }

    /// <summary>
    /// Sets UIWidget.fillAmount of a 'behind' sprite to that of the 'main' sprite, with smoothing included
    /// </summary>
    /// <param name="main">The UISprite to match mainSprite.fillAmount</param>
    /// <param name="behind">The UISprite to set behindSprite.fillAmount as predefined target</param>
    /// <param name="currentVelocity">contains target change values per second for smooth counting</param>
    /// <param name="smoothingTime">time in seconds for value transition</param>
    public static void SmoothFillMatch(this UISprite main, UISprite behind, ref float currentVelocity, float smoothingTime)
    {
        float curFill = behind.fillAmount;
        float targFill = main.fillAmount;
        float valueSmooth = curFill.SmoothTo(targFill, ref currentVelocity, smoothingTime);
        behind.fillAmount = valueSmooth;
    }

    public static void ClampWithinCamXBounds(this UIWidget widget, float padding = 0.05f)
    {
        Bounds widgetBounds = widget.GetWorldBounds();
        Bounds camBounds = TinyUI.CamBounds();

        if (widgetBounds.min.x < camBounds.min.x)
        {
            widget.transform.SetX(camBounds.min.x + widgetBounds.extents.x + padding);
        }
        else if (widgetBounds.max.x > camBounds.max.x)
        {
            widget.transform.SetX(camBounds.max.x - widgetBounds.extents.x - padding);
        }
    }

    public static Bounds GetWorldBounds(this UIWidget target)
    {
        Vector2 size = target.GetWorldSize();
        Bounds bounds = new Bounds(target.worldCenter, size);
        return bounds;
    }

    /// <summary>
    /// Counts up the Number of the given utility in the passed label
    /// </summary>
    /// <param name="label">the label to apply the count to</param>
    /// <param name="startAmount">100</param>
    /// <param name="finalAmount">990</param>
    /// <param name="countTime">Time to take to get to the new number</param>
    /// <param name="onFinished">Action called when finished</param>
    /// <param name="usePlusMinus">should the utility amount be prefaced with a plus or minus sign?</param>
    /// <param name="countCurve">curve that allows modification of the number countin easing</param>
    public static void CountUp(this UILabel label, int startAmount, int finalAmount, float countTime = 2f, AnimationCurve countCurve = null, bool usePlusMinus = false, eSoundFXType finalCountSound = eSoundFXType.None, Action onFinished = null, bool popNumber = true)
    {
        // The label updates only when the text changes, to avoid rebuilding it every frame.
        if (startAmount != finalAmount)
        {
            GAME.RunCR(TinyCR.IntCounter(
                newVal =>
                {
                    string countText = usePlusMinus ? newVal.PlusMinusString() : newVal.ToCommaString();
                    if (label.text != countText)
                    {
                        label.text = countText;
                    }
                },
                startAmount,
                finalAmount,
                countTime,
                countCurve,
                0f,
                () =>
                {
                    if (finalCountSound != eSoundFXType.None)
                    {
                        Game.PlaySound(finalCountSound);
                    }
                    TinySprite cFlasher = new TinySprite();
                    cFlasher.Init(label);
                    cFlasher.Highlight(ArenaStars.GameDefinition.buttonClickHighlight);
                    if (popNumber)
                    {
                        TinyCR.Pop(label.transform, 0.1f, 0.5f);    
                    }
                    if (onFinished != null)
                    {
                        onFinished();
                    }
                }));
        }
        else
        {
            label.text = usePlusMinus ? finalAmount.PlusMinusString() : finalAmount.ToCommaString();
        }

        // Runs at once only when there is nothing to count; otherwise the counter's completion
        // callback runs it.
        if (onFinished != null && startAmount == finalAmount)
        {
            onFinished();
        }
    }

    /// <summary>
    /// Quick start method for a sprite score popup flash and pop (excluding virutal stars)
    /// </summary>
    /// <param name="w">widget to pop/flash</param>
    /// <param name="popAmount">pop scale % (ie: 1.0 is once to twice)</param>
    /// <param name="popTime">time in seconds for pop to shrink back to original scale</param>
    /// <param name="highlight">TinySprite HighlightArgs; uses GameDefinition.buttonClickHighlight if not set</param>
    /// <returns></returns>
    public static Coroutine FlashAndPop(this UIWidget w, float popAmount = 0.2f, float popTime = 0.2f, TinySprite.HighlightArgs highlight = null)
    {
        // Falls back to the shared button-click highlight when none is given.
        if (highlight == null)
        {
            highlight = ArenaStars.GameDefinition.buttonClickHighlight;
        }
        TinySprite flasher = new TinySprite();
        flasher.Init(w);
        flasher.Highlight(highlight);
        
        var cr = TinyCR.Pop(w.transform, popTime, popAmount);
        return cr;
    }
}
