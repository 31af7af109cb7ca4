// Stand-in for NGUI's TweenPosition (the UI library, not the library itself): moves the object's local position from one point to another.
using UnityEngine;

public partial class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;
    public bool worldSpace;

    public Vector3 value
    {
        get { return worldSpace ? transform.position : transform.localPosition; }
        set { if (worldSpace) transform.position = value; else transform.localPosition = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished) { value = Vector3.LerpUnclamped(from, to, factor); }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        var tp = go.GetComponent<TweenPosition>() ?? go.AddComponent<TweenPosition>();
        tp.from = tp.value;
        tp.to = pos;
        tp.duration = duration;
        tp.style = Style.Once;
        tp.ResetToBeginning();
        tp.enabled = true;
        return tp;
    }
}
