// Stand-in for NGUI's UIWidget (the UI library, not the library itself): a rectangle with colour, alpha, size, pivot and depth.
using UnityEngine;

public partial class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth;

    public Color color { get { return mColor; } set { mColor = value; } }
    public override float alpha { get { return mColor.a; } set { var c = mColor; c.a = value; mColor = c; } }
    public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public virtual int width { get { return mWidth; } set { mWidth = Mathf.Max(2, value); } }
    public virtual int height { get { return mHeight; } set { mHeight = Mathf.Max(2, value); } }
    public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }
    public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

    /// <summary>Shown when enabled, active and not fully clear.</summary>
    public bool isVisible { get { return isActiveAndEnabled && finalAlpha > 0.001f; } }

    public void SetDimensions(int w, int h)
    {
        width = w;
        height = h;
    }

    /// <summary>The four corners in local space, from the bottom left going clockwise.</summary>
    public virtual Vector3[] localCorners
    {
        get
        {
            var po = pivotOffset;
            float x0 = -po.x * mWidth, y0 = -po.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
            return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
        }
    }

    public virtual Vector3[] worldCorners
    {
        get
        {
            var c = localCorners;
            for (int i = 0; i < 4; i++) c[i] = transform.TransformPoint(c[i]);
            return c;
        }
    }

    /// <summary>Anchors the four sides to points on the target (relative 0..1 plus pixels).</summary>
    public void SetAnchor(GameObject go, float left, int leftOffset, float bottom, int bottomOffset, float right, int rightOffset, float top, int topOffset)
    {
        var t = go != null ? go.transform : null;
        leftAnchor.Set(t, left, leftOffset);
        bottomAnchor.Set(t, bottom, bottomOffset);
        rightAnchor.Set(t, right, rightOffset);
        topAnchor.Set(t, top, topOffset);
        UpdateAnchors();
    }

    public override void UpdateAnchors()
    {
        if (!isAnchored || transform.parent == null) return;
        float l = Side(leftAnchor, true), r = Side(rightAnchor, true), b = Side(bottomAnchor, false), tp = Side(topAnchor, false);
        int w = Mathf.RoundToInt(r - l), h = Mathf.RoundToInt(tp - b);
        if (w >= 2) mWidth = w;
        if (h >= 2) mHeight = h;
        var po = pivotOffset;
        var local = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.Lerp(l, r, po.x), Mathf.Lerp(b, tp, po.y), local.z);
    }

    // The anchor's point in this widget's parent space along one axis.
    float Side(AnchorPoint a, bool horizontal)
    {
        if (a.target == null) return horizontal ? transform.localPosition.x : transform.localPosition.y;
        Vector3 lo, hi;
        var targetWidget = a.target.GetComponent<UIWidget>();
        if (targetWidget != null)
        {
            var c = targetWidget.worldCorners;
            lo = c[0]; hi = c[2];
        }
        else
        {
            lo = hi = a.target.position;
        }
        lo = transform.parent.InverseTransformPoint(lo);
        hi = transform.parent.InverseTransformPoint(hi);
        return horizontal ? Mathf.Lerp(lo.x, hi.x, a.relative) + a.absolute : Mathf.Lerp(lo.y, hi.y, a.relative) + a.absolute;
    }

    public virtual void MakePixelPerfect()
    {
        var p = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
    }

    // Marking a widget changed.
    /// <summary>
    /// Marks the widget for a rebuild after its anchors or size were changed by hand. Nothing is
    /// drawn, so the rebuild is laying out its anchors again at once.
    /// </summary>
    public void SetDirty()
    {
        UpdateAnchors();
    }

    // The widget's centre in world space.
    /// <summary>The middle of the widget's world corners.</summary>
    public Vector3 worldCenter
    {
        get
        {
            var c = worldCorners;
            return (c[0] + c[2]) * 0.5f;
        }
    }
}
