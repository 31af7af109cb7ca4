// Stand-in for NGUI's SpringPanel (the UI library, not the library itself): springs a scroll view's panel to a target position.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public partial class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public static SpringPanel current;
    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    UIScrollView mDrag;

    void Update()
    {
        if (mDrag == null) mDrag = GetComponent<UIScrollView>();
        var before = transform.localPosition;
        var after = NGUIMath.SpringLerp(before, target, strength, Time.unscaledDeltaTime);
        if ((after - target).sqrMagnitude < 0.01f)
        {
            after = target;
            enabled = false;
        }
        if (mDrag != null) mDrag.MoveRelative(after - before);
        else transform.localPosition = after;
        if (!enabled && onFinished != null)
        {
            current = this;
            try { onFinished(); }
            finally { current = null; }
        }
    }

    /// <summary>Starts (or retargets) the spring on the object's panel.</summary>
    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        var sp = go.GetComponent<SpringPanel>() ?? go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}
