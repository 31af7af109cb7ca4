using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Flash effects on one UI widget: a highlight tints the widget towards a colour and back over a
/// time, and grey scale dims it. Init binds the widget; the colour it has then is its own.
/// </summary>
public class TinySprite
{
    /// <summary>A highlight: the colour, how far towards it (0 to 1), for how long and on which curve.</summary>
    [Serializable]
    public class HighlightArgs
    {
        public Color color = Color.white;
        public float highlightMax = 1f;
        public float time = 0.2f;
        public AnimationCurve curve;
    }

    public UIWidget widget;
    public Color originalColor = Color.white;
    /// <summary>The bound widget's transform (none before Init).</summary>
    public Transform transform { get { return widget != null ? widget.transform : null; } }
    /// <summary>How far the widget is tinted towards the highlight colour (0 to 1); Apply shows it.</summary>
    public float highlightAmount;
    /// <summary>Whether the widget is drawn cut to a circle.</summary>
    public bool circleMask;
    Color _highlightColor = Color.white;
    Coroutine _highlightCR;
    bool _grey;

    public void Init(UIWidget widget)
    {
        this.widget = widget;
        if (widget != null)
        {
            originalColor = widget.color;
        }
    }

    public static TinySprite[] Init(params UIWidget[] widgets)
    {
        var sprites = new TinySprite[widgets.Length];
        for (int i = 0; i < widgets.Length; i++)
        {
            sprites[i] = new TinySprite();
            sprites[i].Init(widgets[i]);
        }
        return sprites;
    }

    public Coroutine Highlight(HighlightArgs args)
    {
        if (args == null)
        {
            return null;
        }
        return Highlight(args.color, args.highlightMax, args.time, args.curve);
    }

    /// <summary>
    /// Tints towards the colour by highlightMax and back again: the curve (a rise and fall when none
    /// is given) says how far along each moment is.
    /// </summary>
    public Coroutine Highlight(Color color, float highlightMax, float time, AnimationCurve curve = null)
    {
        if (widget == null)
        {
            return null;
        }
        ClearHighlight();
        _highlightCR = MonoBehaviorUtility.StartCR(HighlightCR(color, highlightMax, time, curve));
        return _highlightCR;
    }

    IEnumerator HighlightCR(Color color, float highlightMax, float time, AnimationCurve curve)
    {
        float t = 0f;
        while (t < time && widget != null)
        {
            float p = Mathf.Clamp01(t / time);
            float amount = curve != null && curve.length > 0 ? curve.Evaluate(p) : 1f - Mathf.Abs(p * 2f - 1f);
            _highlightColor = color;
            highlightAmount = amount * highlightMax;
            Apply();
            t += Time.unscaledDeltaTime;
            yield return null;
        }
        highlightAmount = 0f;
        Apply();
        _highlightCR = null;
    }

    /// <summary>Shows the widget at its own colour tinted by highlightAmount.</summary>
    public void Apply()
    {
        if (widget != null)
        {
            widget.color = Color.Lerp(BaseColor, _highlightColor, highlightAmount);
        }
    }

    public void UseCircleMask(bool use)
    {
        circleMask = use;
    }

    public void ClearHighlight()
    {
        if (_highlightCR != null)
        {
            MonoBehaviorUtility.StopCR(_highlightCR);
            _highlightCR = null;
        }
        highlightAmount = 0f;
        Apply();
    }

    public void UseGreyScale(bool grey)
    {
        _grey = grey;
        if (widget != null && _highlightCR == null)
        {
            widget.color = BaseColor;
        }
    }

    Color BaseColor
    {
        get
        {
            if (!_grey)
            {
                return originalColor;
            }
            float g = (0.299f * originalColor.r + 0.587f * originalColor.g + 0.114f * originalColor.b) * 0.6f;
            return new Color(g, g, g, originalColor.a);
        }
    }
}
