using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays out the active children of its object in rows of maxPerLine cells, in sibling order, each
/// row centred on the object; the UIWidget beside it, if any, is resized to hold the rows. Init
/// lays them out once all are spawned.
/// </summary>
public class TinyCmpGrid : MonoBehaviour
{
    public int maxPerLine = 2;
    public float cellWidth = 200f;
    public float cellHeight = 60f;

    public void Init()
    {
        var children = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                children.Add(child);
            }
        }

        int perLine = Mathf.Max(1, maxPerLine);
        int count = children.Count;
        int rows = (count + perLine - 1) / perLine;
        for (int i = 0; i < count; i++)
        {
            int row = i / perLine;
            int col = i % perLine;
            // The last row may be short: its cells centre on the object as well. For example,
            // three cells two to a line give a row of two and a lone centred cell below.
            int inRow = Mathf.Min(perLine, count - row * perLine);
            float x = (col - (inRow - 1) * 0.5f) * cellWidth;
            float y = -row * cellHeight;
            children[i].localPosition = new Vector3(x, y, 0f);
        }

        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null && rows > 0)
        {
            widget.height = Mathf.RoundToInt(rows * cellHeight);
        }
    }
}
