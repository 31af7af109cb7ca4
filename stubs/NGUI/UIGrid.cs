// Stand-in for NGUI's UIGrid (the UI library, not the library itself): lays its active children out in cells, row by row or column by column.
using System.Collections.Generic;
using UnityEngine;

public partial class UIGrid : UIWidgetContainer
{
    public enum Arrangement { Horizontal, Vertical, CellSnap }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    /// <summary>Cells a line holds before the next line starts; 0 keeps everything on one line.</summary>
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;
    public bool keepWithinPanel;
    public System.Comparison<Transform> onCustomSort;
    public System.Action onReposition;

    bool mReposition;
    public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

    void Start() { Reposition(); }
    void Update() { if (mReposition) Reposition(); }

    /// <summary>The children laid out, in sibling order or sorted as asked; inactive ones left out when hideInactive.</summary>
    public List<Transform> GetChildList()
    {
        var list = new List<Transform>();
        foreach (Transform t in transform) if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
        if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        else if (sorting == Sorting.Horizontal) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        else if (sorting == Sorting.Vertical) list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
        else if (sorting == Sorting.Custom && onCustomSort != null) list.Sort(onCustomSort);
        return list;
    }

    /// <summary>
    /// Places each child in its cell: along x then down a row (horizontal), or down y then across a
    /// column (vertical); then shifts the whole block so the pivot point sits at the grid's origin.
    /// </summary>
    public virtual void Reposition()
    {
        mReposition = false;
        var list = GetChildList();
        int x = 0, y = 0, maxX = 0, maxY = 0;
        foreach (var t in list)
        {
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Vertical
                ? new Vector3(cellWidth * y, -cellHeight * x, z)
                : new Vector3(cellWidth * x, -cellHeight * y, z);
            maxX = Mathf.Max(maxX, x);
            maxY = Mathf.Max(maxY, y);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
        }
        if (pivot != UIWidget.Pivot.TopLeft && list.Count > 0)
        {
            var po = NGUIMath.GetPivotOffset(pivot);
            float w = arrangement == Arrangement.Vertical ? maxY * cellWidth : maxX * cellWidth;
            float h = arrangement == Arrangement.Vertical ? maxX * cellHeight : maxY * cellHeight;
            float fx = Mathf.Lerp(0f, w, po.x), fy = Mathf.Lerp(-h, 0f, po.y);
            foreach (var t in list) { var p = t.localPosition; t.localPosition = new Vector3(p.x - fx, p.y - fy, p.z); }
        }
        if (onReposition != null) onReposition();
    }
}
