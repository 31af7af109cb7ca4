// Stand-in for NGUI's NGUIMath (the UI library, not the library itself): pivots, widget bounds, springs and camera-to-camera points.
using UnityEngine;

public static partial class NGUIMath
{
    /// <summary>Where the pivot sits in its rectangle, 0..1 on each axis from the bottom left.</summary>
    public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
    {
        var v = Vector2.zero;
        if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
        else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
        if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
        else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
        return v;
    }

    /// <summary>The bounds in world space of every active widget under the transform.</summary>
    public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
    {
        bool any = false;
        var b = new Bounds();
        foreach (var w in trans.GetComponentsInChildren<UIWidget>())
        {
            if (!w.enabled) continue;
            foreach (var c in w.worldCorners)
            {
                if (!any) { b = new Bounds(c, Vector3.zero); any = true; }
                else b.Encapsulate(c);
            }
        }
        return any ? b : new Bounds(trans.position, Vector3.zero);
    }

    /// <summary>The bounds, in the transform's own space, of every active widget under it.</summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform trans)
    {
        bool any = false;
        var b = new Bounds();
        foreach (var w in trans.GetComponentsInChildren<UIWidget>())
        {
            if (!w.enabled) continue;
            foreach (var c in w.worldCorners)
            {
                var p = trans.InverseTransformPoint(c);
                if (!any) { b = new Bounds(p, Vector3.zero); any = true; }
                else b.Encapsulate(p);
            }
        }
        return any ? b : new Bounds(Vector3.zero, Vector3.zero);
    }

    /// <summary>
    /// The motion a damped velocity gives over deltaTime: the velocity dies away exponentially at
    /// the strength's rate, and the motion is what it covers meanwhile.
    /// </summary>
    public static Vector3 SpringDampen(ref Vector3 velocity, float strength, float deltaTime)
    {
        if (deltaTime > 1f) deltaTime = 1f;
        float decay = (float)System.Math.Exp(-strength * deltaTime);
        var motion = strength > 0f ? velocity * ((1f - decay) / strength) : velocity * deltaTime;
        velocity = velocity * decay;
        return motion;
    }

    /// <summary>How far (0..1) a spring of that strength closes the gap over deltaTime.</summary>
    public static float SpringLerp(float strength, float deltaTime)
    {
        if (deltaTime > 1f) deltaTime = 1f;
        return 1f - (float)System.Math.Exp(-strength * deltaTime);
    }

    public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
    {
        return Vector3.Lerp(from, to, SpringLerp(strength, deltaTime));
    }

    /// <summary>
    /// The point seen by the world camera, as the point at the same place on the UI camera's view,
    /// in the local space of the parent (world space without one).
    /// </summary>
    public static Vector3 WorldToLocalPoint(Vector3 worldPos, Camera worldCam, Camera uiCam, Transform relativeTo)
    {
        var v = worldCam.WorldToViewportPoint(worldPos);
        v.z = 0f;
        var p = uiCam.ViewportToWorldPoint(v);
        if (relativeTo == null) return p;
        return relativeTo.InverseTransformPoint(p);
    }

    // A world point as the UI camera sees it.
    /// <summary>The point seen by the world camera, at the same place on the UI camera's view, in world space.</summary>
    public static Vector3 WorldToLocalPoint(Vector3 worldPos, Camera worldCam, Camera uiCam)
    {
        return WorldToLocalPoint(worldPos, worldCam, uiCam, null);
    }
}
