// Stand-in for NGUI's UIProgressBar (the UI library, not the library itself): a value from 0 to 1 shown by the fill of a foreground widget.
using System.Collections.Generic;
using UnityEngine;

public partial class UIProgressBar : UIWidgetContainer
{
    public static UIProgressBar current;
    public UIWidget foregroundWidget;
    public UIWidget backgroundWidget;
    public int numberOfSteps;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected float mValue = 1f;

    /// <summary>The value, kept within 0..1 and snapped to the steps; a change runs onChange.</summary>
    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (numberOfSteps > 1) v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
            if (mValue == v) return;
            mValue = v;
            var sprite = foregroundWidget as UIBasicSprite;
            if (sprite != null && sprite.type == UIBasicSprite.Type.Filled) sprite.fillAmount = v;
            current = this;
            try { EventDelegate.Execute(onChange); }
            finally { current = null; }
        }
    }

    // Setting the value with or without notifying, and the end of a drag on it.
    public System.Action onDragFinished;

    /// <summary>Sets the value; onChange runs only when notify is set.</summary>
    public void Set(float newValue, bool notify)
    {
        if (notify)
        {
            value = newValue;
            return;
        }
        var listeners = onChange;
        onChange = new System.Collections.Generic.List<EventDelegate>();
        try { value = newValue; }
        finally { onChange = listeners; }
    }
}
