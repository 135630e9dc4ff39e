using UnityEngine;

public static class MathParabola
{
    /// <summary>Point at t (0..1) on an arc from start to end that rises height above the straight line at t = 0.5.</summary>
    public static Vector3 Parabola(Vector3 start, Vector3 end, float height, float t)
    {
        Vector3 p = Vector3.Lerp(start, end, t);
        return new Vector3(p.x, p.y + height * 4f * (t - t * t), p.z);
    }
}
