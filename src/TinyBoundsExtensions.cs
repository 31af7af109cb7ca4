using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bounds is a struct, so every method here returns a changed copy and the caller must assign it.
/// </summary>
public static class TinyBoundsExtensions
{
    /// <summary>
    /// Set the center position directly.
    /// </summary>
    public static Bounds SetCenter(this Bounds b, Vector3 newCenter)
    {
        var newB = b;
        newB.center = newCenter;

        return newB;
    }

    /// <summary>
    /// Return a new bounds with the center offset by the supplied vector.
    /// </summary>
    public static Bounds AddCenterOffset(this Bounds b, Vector3 offset)
    {
        var newB = b;
        newB.center = newB.center.AddOffset(offset);

        return newB;
    }

    /// <summary>
    /// Returns a new bounds with the supplied padding.
    /// </summary>
    public static Bounds AddPadding(this Bounds b, Vector3 padding)
    {
        var newB = b;
        // Padding adds to the full size, so each side moves out by half of it.
        newB.size = new Vector3(newB.size.x + padding.x, newB.size.y + padding.y, newB.size.z + padding.z);

        return newB;
    }

    /// <summary>
    /// Returns a random XY position within the bounds (ignores the Z extent).
    /// </summary>
    public static Vector2 RandomPointWithinBounds(this Bounds b)
    {
        return b.center.RandomXYOffset(b.extents);
    }

    /// <summary>
    /// Clamps the given Vector3 v to be within this Bounds.
    /// </summary>
    public static Vector3 ClampedPositionInBounds(this Bounds b, Vector3 v)
    {
        // Each axis is clamped on its own; a point outside the box moves to its nearest face.
        var newX = Mathf.Clamp(v.x, b.min.x, b.max.x);
        var newY = Mathf.Clamp(v.y, b.min.y, b.max.y);
        var newZ = Mathf.Clamp(v.z, b.min.z, b.max.z);

        return new Vector3(newX, newY, newZ);
    }

    /// <summary>
    /// Returns the position of the top-left of the Bounds.
    /// </summary>
    public static Vector3 TopLeft(this Bounds Bound)
    {
        Vector3 v3 = Bound.center;
        v3.x -= Bound.extents.x;
        v3.y += Bound.extents.y;
        return v3;
    }
	
	/// <summary>
	/// Get the top center of a bounds
	/// </summary>
    public static Vector3 TopCenter(this Bounds This)
    {
        Vector3 v3 = This.center;
        v3.y += This.extents.y;
        return v3;
    }

	/// <summary>
	/// Get the bottom center of a bounds
	/// </summary>
    public static Vector3 BottomCenter(this Bounds This)
    {
        Vector3 v3 = This.center;
        v3.y -= This.extents.y;
        return v3;
    }

    /// <summary> 
    /// Returns the position of the top-right of the Bounds.
    /// </summary>
    public static Vector3 TopRight(this Bounds Bound)
    {
        Vector3 v3 = Bound.center;
        v3.x += Bound.extents.x;
        v3.y += Bound.extents.y;
        return v3;
    }


    /// <summary>
    /// Fits the eight corners after the transform, so rotation and scale grow the box to cover the
    /// turned shape.
    /// </summary>
    public static Bounds TransformBounds(this Bounds bounds, Transform self)
    {
        Vector3 worldCenter = self.TransformPoint(bounds.center);
        List<Vector3> localCorners = bounds.GetCorners();
        // Starting from a zero-size box at the moved center keeps the result from including the
        // world origin.
        Bounds ret = new Bounds(worldCenter, Vector3.zero);

        for (int i = 0; i < localCorners.Count; i++)
        {
            ret.Encapsulate(self.TransformPoint(localCorners[i]));
        }

        return ret;
    }

    public static Bounds InverseTransformBounds(this Bounds bounds, Transform self)
    {
        Vector3 localCenter = self.InverseTransformPoint(bounds.center);
        List<Vector3> localCorners = bounds.GetCorners();
        Bounds ret = new Bounds(localCenter, Vector3.zero);

        for (int i = 0; i < localCorners.Count; i++)
        {
            ret.Encapsulate(self.InverseTransformPoint(localCorners[i]));
        }

        return ret;
    }

    /// <summary>
    /// Same result as fitting the corners but with three vectors: each transformed half-axis adds
    /// its absolute reach on every world axis. A 90° turn about Z swaps the x and y extents.
    /// </summary>
    public static Bounds TransformBoundsToWorld(this Bounds localBounds, Transform t)
    {
        var center = t.TransformPoint(localBounds.center);
        var extents = localBounds.extents;
        var axisX = t.TransformVector(extents.x, 0, 0);
        var axisY = t.TransformVector(0, extents.y, 0);
        var axisZ = t.TransformVector(0, 0, extents.z);
        extents.x = Mathf.Abs(axisX.x) + Mathf.Abs(axisY.x) + Mathf.Abs(axisZ.x);
        extents.y = Mathf.Abs(axisX.y) + Mathf.Abs(axisY.y) + Mathf.Abs(axisZ.y);
        extents.z = Mathf.Abs(axisX.z) + Mathf.Abs(axisY.z) + Mathf.Abs(axisZ.z);

        var newBounds = new Bounds();
        newBounds.center = center;
        newBounds.extents = extents;

        return newBounds;
    }

    /// <summary>
    /// Transforms the given world-space bounds to the given objects local space.
    /// </summary>
    /// <param name="worldBounds">The bounds to transform.</param>
    /// <param name="t">The target transform.</param>
    /// <returns>Bounds in local space to the given transform.</returns>
    public static Bounds InverseTransformBoundsToLocal(this Bounds worldBounds, Transform t)
    {
        var center = t.InverseTransformPoint(worldBounds.center);
        var extents = worldBounds.extents;
        var axisX = t.InverseTransformVector(extents.x, 0, 0);
        var axisY = t.InverseTransformVector(0, extents.y, 0);
        var axisZ = t.InverseTransformVector(0, 0, extents.z);
        extents.x = Mathf.Abs(axisX.x) + Mathf.Abs(axisY.x) + Mathf.Abs(axisZ.x);
        extents.y = Mathf.Abs(axisX.y) + Mathf.Abs(axisY.y) + Mathf.Abs(axisZ.y);
        extents.z = Mathf.Abs(axisX.z) + Mathf.Abs(axisY.z) + Mathf.Abs(axisZ.z);

        var newBounds = new Bounds();
        newBounds.center = center;
        newBounds.extents = extents;

        return newBounds;
    }

    /// <summary>
    /// Always returns eight points, from the min corner (-,-,-) to the max corner (+,+,+), with z
    /// changing fastest.
    /// </summary>
    public static List<Vector3> GetCorners(this Bounds obj, bool includePosition = true)
    {
        List<Vector3> ret = new List<Vector3>();
        Vector3 localCenter = obj.center;
        for (int x = -1; x <= 1; x += 2)
        {
            for (int y = -1; y <= 1; y += 2)
            {
                for (int z = -1; z <= 1; z += 2)
                {
                    Vector3 localExtents = obj.extents;
                    Vector3 cornerPos = new Vector3(x * localExtents.x, y * localExtents.y, z * localExtents.z);
                    // With includePosition false the points are offsets from the center.
                    ret.Add((includePosition ? localCenter : Vector3.zero) + cornerPos);
                }
            }
        }
        return ret;
    }
}
