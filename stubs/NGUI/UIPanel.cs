// Stand-in for NGUI's UIPanel (the UI library, not the library itself): groups widgets under one alpha, depth, sort order and clip area.
using UnityEngine;

public partial class UIPanel : UIRect
{

    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mDepth;
    [SerializeField] int mSortingOrder;
    [SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
    [SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    [SerializeField] Vector2 mClipOffset = Vector2.zero;

    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public int sortingOrder { get { return mSortingOrder; } set { mSortingOrder = value; } }
    public UIDrawCall.Clipping clipping { get { return mClipping; } set { mClipping = value; } }
    /// <summary>The clip area: centre x, y, then width and height.</summary>
    public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }
    public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }

    /// <summary>The corners of the visible area in world space (the clip area, or the screen's UI size).</summary>
    public Vector3[] worldCorners
    {
        get
        {
            Vector2 c, size;
            if (mClipping != UIDrawCall.Clipping.None) { c = new Vector2(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y); size = new Vector2(mClipRange.z, mClipRange.w); }
            else
            {
                var root = NGUITools.FindInParents<UIRoot>(gameObject);
                float h = root != null ? root.activeHeight : Screen.height;
                c = Vector2.zero;
                size = new Vector2(h * Screen.width / (float)Mathf.Max(1, Screen.height), h);
            }
            float x0 = c.x - size.x * 0.5f, y0 = c.y - size.y * 0.5f, x1 = x0 + size.x, y1 = y0 + size.y;
            return new[] { transform.TransformPoint(new Vector3(x0, y0)), transform.TransformPoint(new Vector3(x0, y1)), transform.TransformPoint(new Vector3(x1, y1)), transform.TransformPoint(new Vector3(x1, y0)) };
        }
    }
}
