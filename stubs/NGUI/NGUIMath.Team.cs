// Stand-in for NGUI's NGUIMath (the UI library, not the library itself): a world point as the UI camera sees it.
using UnityEngine;

public static partial class NGUIMath
{
    /// <summary>The point seen by the world camera, at the same place on the UI camera's view, in world space.</summary>
    public static Vector3 WorldToLocalPoint(Vector3 worldPos, Camera worldCam, Camera uiCam)
    {
        return WorldToLocalPoint(worldPos, worldCam, uiCam, null);
    }
}
