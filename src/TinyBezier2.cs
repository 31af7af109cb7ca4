using UnityEngine;

/// <summary>
/// A quadratic Bezier curve from A through the pull of B to C.
/// </summary>
public class TinyBezier2
{
    public Vector3 A;
    public Vector3 B;
    public Vector3 C;

    public TinyBezier2(Vector3 a, Vector3 b, Vector3 c)
    {
        A = a;
        B = b;
        C = c;
    }

    /// <summary>The point at t (0 at A, 1 at C).</summary>
    public Vector3 Evaluate(float t)
    {
        float u = 1f - t;
        return u * u * A + 2f * u * t * B + t * t * C;
    }
}
