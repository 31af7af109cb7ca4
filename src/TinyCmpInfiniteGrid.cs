using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A long list that only spends components on what shows: Config divides the list into count
/// cells of cellHeight below a start point, and UpdateDivisions works out each cell's world bounds
/// (finalDivisions) and whether they meet the clip area of the panel above (isVisible). A
/// TinyCmpStack then hands its few components to the visible cells. The UIWidget beside it is
/// sized to the whole list so the scroll view can reach every cell.
/// </summary>
public class TinyCmpInfiniteGrid : MonoBehaviour
{
    public float cellWidth = 600f;
    public float cellHeight = 100f;

    [System.NonSerialized] public List<bool> isVisible = new List<bool>();
    [System.NonSerialized] public List<Bounds> finalDivisions = new List<Bounds>();

    int _count;
    /// <summary>The centre of the first cell, in the grid's own space, so it scrolls with the grid.</summary>
    Vector3 _startLocal;
    UIPanel _panel;

    /// <summary>
    /// The cells run down from the grid's origin, centred across on startPosition (a world point).
    /// Every cell starts hidden, so the next update shows the ones in view.
    /// </summary>
    public void Config(int count, Vector3 startPosition)
    {
        _count = Mathf.Max(0, count);
        Vector3 local = transform.InverseTransformPoint(startPosition);
        _startLocal = new Vector3(local.x, 0f, 0f) - new Vector3(0f, cellHeight * 0.5f, 0f);

        isVisible.Clear();
        finalDivisions.Clear();
        for (int i = 0; i < _count; i++)
        {
            isVisible.Add(false);
            finalDivisions.Add(new Bounds());
        }

        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null && _count > 0)
        {
            widget.height = Mathf.RoundToInt(_count * cellHeight);
        }
        _panel = NGUITools.FindInParents<UIPanel>(gameObject);
    }

    public void UpdateDivisions()
    {
        if (_panel == null)
        {
            _panel = NGUITools.FindInParents<UIPanel>(gameObject);
        }

        // The visible area in world space; without a panel every cell counts as visible.
        bool clipped = _panel != null;
        Vector3 min = Vector3.zero, max = Vector3.zero;
        if (clipped)
        {
            Vector3[] corners = _panel.worldCorners;
            min = Vector3.Min(corners[0], corners[2]);
            max = Vector3.Max(corners[0], corners[2]);
        }

        Vector3 half = new Vector3(cellWidth * 0.5f, cellHeight * 0.5f, 0f);
        for (int i = 0; i < _count; i++)
        {
            Vector3 centreLocal = _startLocal - new Vector3(0f, i * cellHeight, 0f);
            Vector3 a = transform.TransformPoint(centreLocal - half);
            Vector3 b = transform.TransformPoint(centreLocal + half);
            var bounds = new Bounds((a + b) * 0.5f, Vector3.zero);
            bounds.Encapsulate(a);
            bounds.Encapsulate(b);
            finalDivisions[i] = bounds;

            isVisible[i] = !clipped || (bounds.max.y >= min.y && bounds.min.y <= max.y && bounds.max.x >= min.x && bounds.min.x <= max.x);
        }
    }
}
