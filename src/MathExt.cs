using UnityEngine;

public static class MathExt
{
    /// <summary>
    /// Whether segment p1-p2 crosses segment p3-p4, ends included. Parallel segments never do.
    /// </summary>
    public static bool FasterLineSegmentIntersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
    {
        Vector2 r = p2 - p1;
        Vector2 s = p4 - p3;
        Vector2 q = p3 - p1;
        float denominator = r.x * s.y - r.y * s.x;
        if (denominator == 0f)
            return false;
        // p1 + t * r meets p3 + u * s; both must lie within their segments.
        float t = (q.x * s.y - q.y * s.x) / denominator;
        float u = (q.x * r.y - q.y * r.x) / denominator;
        return t >= 0f && t <= 1f && u >= 0f && u <= 1f;
    }
}
