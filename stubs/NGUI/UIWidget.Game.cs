// Stand-in for NGUI's UIWidget (the UI library, not the library itself): the widget's centre in world space.
using UnityEngine;

public partial class UIWidget
{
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
