// Stand-in for NGUI's UIScrollView (the UI library, not the library itself): moves its panel's content, and keeps it within the panel's clip area.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public partial class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
    public enum DragEffect { None, Momentum, MomentumAndSpring }

    public Movement movement = Movement.Horizontal;
    public DragEffect dragEffect = DragEffect.MomentumAndSpring;
    public bool restrictWithinPanel = true;
    public bool disableDragIfFits;
    public float momentumAmount = 35f;
    public System.Action onDragStarted;
    public System.Action onDragFinished;
    public System.Action onStoppedMoving;

    [System.NonSerialized] public bool isDragging;
    [System.NonSerialized] public Vector3 currentMomentum = Vector3.zero;

    UIPanel mPanel;
    public UIPanel panel { get { return mPanel != null ? mPanel : (mPanel = GetComponent<UIPanel>()); } }

    public bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; } }
    public bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted; } }

    /// <summary>The content's bounds in the scroll view's own space.</summary>
    public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform); } }

    /// <summary>Moves the content by the relative amount; the clip offset follows so the clip area stays put on screen.</summary>
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        var co = panel.clipOffset;
        panel.clipOffset = new Vector2(co.x - relative.x, co.y - relative.y);
    }

    public void MoveAbsolute(Vector3 absolute)
    {
        MoveRelative(transform.InverseTransformPoint(absolute) - transform.InverseTransformPoint(Vector3.zero));
    }

    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        var b = bounds;
        var clip = panel.baseClipRegion;
        var co = panel.clipOffset;
        float cx = canMoveHorizontally ? Mathf.Lerp(b.min.x + clip.z * 0.5f, b.max.x - clip.z * 0.5f, x) : clip.x + co.x;
        float cy = canMoveVertically ? Mathf.Lerp(b.max.y - clip.w * 0.5f, b.min.y + clip.w * 0.5f, y) : clip.y + co.y;
        MoveRelative(new Vector3(clip.x + co.x - cx, clip.y + co.y - cy, 0f));
    }

    public void ResetPosition() { SetDragAmount(0f, 0f, false); }
    public void UpdatePosition() { }
    public void UpdateScrollbars(bool recalculateBounds) { }
    public void InvalidateBounds() { }
    public bool RestrictWithinBounds(bool instant) { return false; }

    public void Press(bool pressed)
    {
        isDragging = pressed;
        if (pressed) { currentMomentum = Vector3.zero; if (onDragStarted != null) onDragStarted(); }
        else if (onDragFinished != null) onDragFinished();
    }

    // Its scroll bars, and the game's own link to the TinyCenterOnChild that centres it.
    public UIProgressBar horizontalScrollBar;
    public UIProgressBar verticalScrollBar;
    /// <summary>The game's centring component on this view, set while it is enabled.</summary>
    [System.NonSerialized] public MonoBehaviour tinyCenterOnChild;
}
