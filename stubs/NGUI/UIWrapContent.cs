// Stand-in for NGUI's UIWrapContent (the UI library, not the library itself): lays its children out in a line of equal cells.
using UnityEngine;

public partial class UIWrapContent : MonoBehaviour
{
    public int itemSize = 100;
    public bool cullContent = true;
    public int minIndex;
    public int maxIndex;

    public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);
    public OnInitializeItem onInitializeItem;

    /// <summary>Places the children one cell apart along the scroll view's direction, and initialises each.</summary>
    public void SortBasedOnScrollMovement()
    {
        var sv = NGUITools.FindInParents<UIScrollView>(gameObject);
        bool horizontal = sv == null || sv.canMoveHorizontally;
        int i = 0;
        foreach (Transform t in transform)
        {
            t.localPosition = horizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
            if (onInitializeItem != null) onInitializeItem(t.gameObject, i, horizontal ? i : -i);
            i++;
        }
    }
}
