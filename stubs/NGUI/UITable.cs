// Stand-in for NGUI's UITable (the UI library, not the library itself): lays its active children out in columns sized to their widgets.
using System.Collections.Generic;
using UnityEngine;

public partial class UITable : UIWidgetContainer
{
    public enum Direction { Down, Up }

    /// <summary>Children a row holds; 0 keeps everything on one row.</summary>
    public int columns;
    public Direction direction = Direction.Down;
    public Vector2 padding = Vector2.zero;
    public bool hideInactive = true;
    public System.Action onReposition;

    bool mReposition;
    public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

    void Start() { Reposition(); }
    void Update() { if (mReposition) Reposition(); }

    public List<Transform> GetChildList()
    {
        var list = new List<Transform>();
        foreach (Transform t in transform) if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
        return list;
    }

    /// <summary>
    /// Each child's widget bounds give its cell: a column is as wide as its widest child and a row
    /// as tall as its tallest, with the padding around each cell.
    /// </summary>
    public virtual void Reposition()
    {
        mReposition = false;
        var list = GetChildList();
        int cols = columns > 0 ? columns : Mathf.Max(1, list.Count);
        var bounds = new Bounds[list.Count];
        var colWidth = new float[cols];
        var rowHeight = new float[(list.Count + cols - 1) / cols];
        for (int i = 0; i < list.Count; i++)
        {
            bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(list[i]);
            colWidth[i % cols] = Mathf.Max(colWidth[i % cols], bounds[i].size.x);
            rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], bounds[i].size.y);
        }
        float y = 0f;
        for (int r = 0; r < rowHeight.Length; r++)
        {
            float x = 0f;
            for (int c = 0; c < cols && r * cols + c < list.Count; c++)
            {
                int i = r * cols + c;
                var b = bounds[i];
                float px = x + padding.x - b.min.x;
                float py = direction == Direction.Down ? -(y + padding.y) - b.max.y : y + padding.y - b.min.y;
                list[i].localPosition = new Vector3(px, py, list[i].localPosition.z);
                x += colWidth[c] + padding.x * 2f;
            }
            y += rowHeight[r] + padding.y * 2f;
        }
        if (onReposition != null) onReposition();
    }
}
