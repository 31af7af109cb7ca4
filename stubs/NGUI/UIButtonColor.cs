// Stand-in for NGUI's UIButtonColor (the UI library, not the library itself): a button's state (normal, hover, pressed, disabled) and the tint it gives its widget.
using UnityEngine;

public partial class UIButtonColor : UIWidgetContainer
{
    public enum State { Normal, Hover, Pressed, Disabled }

    public GameObject tweenTarget;
    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = Color.grey;

    protected State mState = State.Normal;
    protected Color mDefaultColor = Color.white;
    bool mInitDone;

    public State state { get { return mState; } set { SetState(value); } }

    protected virtual void Awake() { Init(); }

    void Init()
    {
        if (mInitDone) return;
        mInitDone = true;
        if (tweenTarget == null) tweenTarget = gameObject;
        var w = tweenTarget.GetComponent<UIWidget>();
        if (w != null) mDefaultColor = w.color;
    }

    /// <summary>
    /// The tint is set at once; NGUI's UIButtonColor fades to it with a TweenColor over its
    /// duration.
    /// </summary>
    public virtual void SetState(State s)
    {
        Init();
        mState = s;
        var w = tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : null;
        if (w == null) return;
        switch (s)
        {
            case State.Hover: w.color = hover; break;
            case State.Pressed: w.color = pressed; break;
            case State.Disabled: w.color = disabledColor; break;
            default: w.color = mDefaultColor; break;
        }
    }

    protected virtual void OnPress(bool isPressed)
    {
        if (!enabled) return;
        SetState(isPressed ? State.Pressed : State.Normal);
    }
}
