using UnityEngine;

/// <summary>
/// Splits the area of the widget on its object into equal divisions side by side along its width,
/// for bars drawn in chunks (the mana bar). The divisions are in the object's local space.
/// </summary>
public class TinyCmpDivider : MonoBehaviour
{
    [System.NonSerialized]
    public Bounds[] boundsDivisions = new Bounds[0];

    /// <summary>Divides the widget's rectangle into count divisions, left to right.</summary>
    public void Init(int count)
    {
        count = Mathf.Max(0, count);
        boundsDivisions = new Bounds[count];
        UIWidget widget = GetComponent<UIWidget>();
        if (widget == null || count == 0)
        {
            return;
        }
        Vector3[] corners = widget.localCorners;
        Vector3 bottomLeft = corners[0];
        Vector3 topRight = corners[2];
        float width = (topRight.x - bottomLeft.x) / count;
        float height = topRight.y - bottomLeft.y;
        for (int i = 0; i < count; i++)
        {
            Vector3 center = new Vector3(bottomLeft.x + width * (i + 0.5f), bottomLeft.y + height * 0.5f, 0f);
            boundsDivisions[i] = new Bounds(center, new Vector3(width, height, 0f));
        }
    }
}
