using System;
using UnityEngine;

/// <summary>
/// Plane geometry for the joystick, obstacles, fog and relation items. A polygon is a point list
/// read as closed: the edge from the last point back to the first is always included, so a list
/// that already repeats its first point at the end (as the bound polygons do) works too.
/// </summary>
public class CxMath2D
{
    /// <summary>
    /// Tolerance, in layout units, for "on a segment" tests.
    /// </summary>
    public const float EP = 0.001f;

    /// <summary>
    /// A segment from s to e.
    /// </summary>
    public class LINESEG
    {
        public Vector2 s;
        public Vector2 e;
        public LINESEG(Vector2 _s, Vector2 _e)
        {
            s = _s;
            e = _e;
        }
    }

    /// <summary>
    /// The line a*x + b*y + c = 0 through a segment's two ends. A zero-length segment gives
    /// a = b = c = 0.
    /// </summary>
    public class LINE
    {
        public float a;
        public float b;
        public float c;
        public LINE(LINESEG seg)
        {
            a = seg.e.y - seg.s.y;
            b = seg.s.x - seg.e.x;
            c = seg.s.y * seg.e.x - seg.s.x * seg.e.y;
        }
    }

    /// <summary>
    /// Where the circle of centre p and radius r meets the line a*x + b*y + c = 0. Returns how many
    /// points there are (0, 1 or 2). With 2, rp1 and rp2 are the two points; with 1 (tangent) both
    /// are the touching point; with 0 (line misses the circle, or a = b = 0) both are set to the
    /// point of the line nearest p (p itself when a = b = 0).
    /// </summary>
    public static int clpoint(Vector2 p, float r, float a, float b, float c, ref Vector2 rp1, ref Vector2 rp2)
    {
        double len2 = (double)a * a + (double)b * b;
        if (len2 <= 0)
        {
            rp1 = p;
            rp2 = p;
            return 0;
        }
        // Signed distance of p from the line, divided by sqrt(len2).
        double d = (a * (double)p.x + b * (double)p.y + c) / len2;
        double fx = p.x - a * d;
        double fy = p.y - b * d;
        double dist2 = d * d * len2;
        double h2 = (double)r * r - dist2;
        if (h2 < 0)
        {
            rp1 = new Vector2((float)fx, (float)fy);
            rp2 = rp1;
            return 0;
        }
        // (b, -a) is the line's direction; it is scaled to length h.
        double k = Math.Sqrt(h2 / len2);
        rp1 = new Vector2((float)(fx + b * k), (float)(fy - a * k));
        rp2 = new Vector2((float)(fx - b * k), (float)(fy + a * k));
        return h2 > 0 ? 2 : 1;
    }

    /// <summary>
    /// Distance from p to the outline of the polygon (its edges, not its area, so a point inside
    /// still gets its distance to the nearest edge). q is the nearest point on the outline.
    /// An empty or null point set gives float.MaxValue with q = p.
    /// </summary>
    public static float ptopointset(Vector2[] pointset, Vector2 p, out Vector2 q)
    {
        q = p;
        if (pointset == null || pointset.Length == 0)
        {
            return float.MaxValue;
        }
        float best = float.MaxValue;
        int n = pointset.Length;
        for (int i = 0; i < n; i++)
        {
            Vector2 tq;
            float td = ptolinesegdist(p, pointset[i], pointset[(i + 1) % n], out tq);
            if (td < best)
            {
                best = td;
                q = tq;
            }
        }
        return best;
    }

    /// <summary>
    /// True if the segment s-e meets the polygon: it crosses or touches an edge, or lies wholly
    /// inside it. False for a null or empty polygon.
    /// </summary>
    public static bool intersect(Vector2 s, Vector2 e, Vector2[] polygon)
    {
        if (polygon == null || polygon.Length == 0)
        {
            return false;
        }
        int n = polygon.Length;
        for (int i = 0; i < n; i++)
        {
            if (segintersect(s, e, polygon[i], polygon[(i + 1) % n]))
            {
                return true;
            }
        }
        // No edge is touched, so the segment is either all inside or all outside.
        return insidepolygon(polygon, s) == 0;
    }

    /// <summary>
    /// Where q lies against the polygon: 0 inside, 1 on an edge, 2 outside (also for a polygon
    /// of fewer than 3 points, unless q is on it).
    /// </summary>
    public static int insidepolygon(Vector2[] polygon, Vector2 q)
    {
        if (polygon == null || polygon.Length == 0)
        {
            return 2;
        }
        int n = polygon.Length;
        bool inside = false;
        for (int i = 0; i < n; i++)
        {
            Vector2 a = polygon[i];
            Vector2 b = polygon[(i + 1) % n];
            Vector2 tq;
            if (ptolinesegdist(q, a, b, out tq) <= EP)
            {
                return 1;
            }
            // Ray cast to +x; each edge counts with its lower end included and upper end excluded,
            // so a ray through a vertex is counted once.
            if ((a.y > q.y) != (b.y > q.y))
            {
                double x = a.x + ((double)q.y - a.y) * ((double)b.x - a.x) / ((double)b.y - a.y);
                if (q.x < x)
                {
                    inside = !inside;
                }
            }
        }
        return inside ? 0 : 2;
    }

    /// <summary>
    /// How two polygons lie: 0 b is inside a, 1 a is inside b, 2 their outlines cross or touch,
    /// 3 they are apart. Empty or null polygons are apart.
    /// </summary>
    public static int polygonRelation(Vector2[] a, Vector2[] b)
    {
        if (a == null || b == null || a.Length == 0 || b.Length == 0)
        {
            return 3;
        }
        for (int i = 0; i < b.Length; i++)
        {
            for (int j = 0; j < a.Length; j++)
            {
                if (segintersect(b[i], b[(i + 1) % b.Length], a[j], a[(j + 1) % a.Length]))
                {
                    return 2;
                }
            }
        }
        // The outlines do not meet, so one holds the other whole, or they are apart.
        if (insidepolygon(a, b[0]) == 0)
        {
            return 0;
        }
        if (insidepolygon(b, a[0]) == 0)
        {
            return 1;
        }
        return 3;
    }

    /// <summary>
    /// Distance from p to the segment s-e; q is the nearest point of the segment.
    /// </summary>
    static float ptolinesegdist(Vector2 p, Vector2 s, Vector2 e, out Vector2 q)
    {
        double dx = (double)e.x - s.x;
        double dy = (double)e.y - s.y;
        double len2 = dx * dx + dy * dy;
        double t = len2 > 0 ? (((double)p.x - s.x) * dx + ((double)p.y - s.y) * dy) / len2 : 0;
        t = t < 0 ? 0 : (t > 1 ? 1 : t);
        double qx = s.x + t * dx;
        double qy = s.y + t * dy;
        q = new Vector2((float)qx, (float)qy);
        return (float)Math.Sqrt((p.x - qx) * (p.x - qx) + (p.y - qy) * (p.y - qy));
    }

    /// <summary>
    /// Cross product (sp - op) x (ep - op): positive when ep is counter-clockwise of sp about op.
    /// </summary>
    static double multiply(Vector2 sp, Vector2 ep, Vector2 op)
    {
        return ((double)sp.x - op.x) * ((double)ep.y - op.y) - ((double)ep.x - op.x) * ((double)sp.y - op.y);
    }

    /// <summary>
    /// True if segments a1-a2 and b1-b2 share a point, ends and collinear overlap included.
    /// </summary>
    static bool segintersect(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2)
    {
        double d1 = multiply(b1, a2, a1);
        double d2 = multiply(b2, a2, a1);
        double d3 = multiply(a1, b2, b1);
        double d4 = multiply(a2, b2, b1);
        if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0)))
        {
            return true;
        }
        Vector2 tq;
        return ptolinesegdist(b1, a1, a2, out tq) <= EP || ptolinesegdist(b2, a1, a2, out tq) <= EP
            || ptolinesegdist(a1, b1, b2, out tq) <= EP || ptolinesegdist(a2, b1, b2, out tq) <= EP;
    }
}
