using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Piecewise cubic Bezier curve through route waypoints. Interpolate puts two handles beside each
/// inner waypoint along the direction from its previous to its next waypoint, so the curve passes
/// every waypoint in order and only rounds the corners.
/// </summary>
public class KSPassBezier
{
    /// <summary>
    /// Samples per cubic segment for GetDrawingPoints1; GetDrawingPoints2 takes half as many.
    /// </summary>
    const int SEGMENTS_PER_CURVE = 10;

    /// <summary>
    /// Waypoint, handle, handle, waypoint, handle, handle, waypoint ...: 3n+1 points for n segments.
    /// </summary>
    List<Vector3> controlPoints = new List<Vector3>();

    public KSPassBezier()
    {
    }

    public void SetControlPoints(List<Vector3> newControlPoints)
    {
        controlPoints.Clear();
        controlPoints.AddRange(newControlPoints);
    }

    /// <summary>
    /// scale is the handle length as a share of the neighbouring segment: 0.1 puts each handle a
    /// tenth of the way along it.
    /// </summary>
    public void Interpolate(List<Vector3> segmentPoints, float scale)
    {
        controlPoints.Clear();
        int last = segmentPoints.Count - 1;
        controlPoints.Add(segmentPoints[0]);
        controlPoints.Add(segmentPoints[0] + (segmentPoints[1] - segmentPoints[0]) * scale);
        for (int i = 1; i < last; i++)
        {
            Vector3 p0 = segmentPoints[i - 1];
            Vector3 p1 = segmentPoints[i];
            Vector3 p2 = segmentPoints[i + 1];
            Vector3 tangent = (p2 - p0).normalized;

            controlPoints.Add(p1 - tangent * scale * (p1 - p0).magnitude);
            controlPoints.Add(p1);
            controlPoints.Add(p1 + tangent * scale * (p2 - p1).magnitude);
        }
        controlPoints.Add(segmentPoints[last] - (segmentPoints[last] - segmentPoints[last - 1]) * scale);
        controlPoints.Add(segmentPoints[last]);
    }

    /// <summary>
    /// The curve from the first waypoint to exactly the last, with no two equal neighbours.
    /// </summary>
    public List<Vector3> GetDrawingPoints1()
    {
        return GetDrawingPoints(SEGMENTS_PER_CURVE);
    }

    /// <summary>
    /// The same curve, sampled more coarsely.
    /// </summary>
    public List<Vector3> GetDrawingPoints2()
    {
        return GetDrawingPoints(SEGMENTS_PER_CURVE / 2);
    }

    List<Vector3> GetDrawingPoints(int segments)
    {
        List<Vector3> drawingPoints = new List<Vector3>();
        for (int curve = 0; curve + 3 < controlPoints.Count; curve += 3)
        {
            for (int j = (curve == 0 ? 0 : 1); j <= segments; j++)
            {
                Vector3 point = CalculateBezierPoint(curve, j / (float)segments);
                if (drawingPoints.Count == 0 || drawingPoints[drawingPoints.Count - 1] != point)
                    drawingPoints.Add(point);
            }
        }
        return drawingPoints;
    }

    Vector3 CalculateBezierPoint(int curve, float t)
    {
        if (t >= 1f)
            return controlPoints[curve + 3];

        float u = 1f - t;
        return controlPoints[curve] * (u * u * u)
             + controlPoints[curve + 1] * (3f * u * u * t)
             + controlPoints[curve + 2] * (3f * u * t * t)
             + controlPoints[curve + 3] * (t * t * t);
    }

    public void Clear()
    {
        controlPoints.Clear();
    }
}
