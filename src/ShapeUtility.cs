using System.Collections.Generic;
using UnityEngine;

public static class ShapeUtility
{
    /// <summary>
    /// 1 when point lies inside the polygon points[0..lastIndex] (closed back to points[0]), 0
    /// outside; x and y only, by counting the edges a ray to +x crosses.
    /// </summary>
    public static int IsPointInPolygon(Vector3 point, List<Vector3> points, int lastIndex)
    {
        int inside = 0;
        for (int i = 0, j = lastIndex; i <= lastIndex; j = i++)
        {
            Vector3 a = points[i];
            Vector3 b = points[j];
            if ((a.y > point.y) != (b.y > point.y)
                && point.x < (b.x - a.x) * (point.y - a.y) / (b.y - a.y) + a.x)
            {
                inside = 1 - inside;
            }
        }
        return inside;
    }
}
