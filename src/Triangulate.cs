using System.Collections.Generic;
using UnityEngine;


// Triangulate the polygon.
// Translated from http://www.flipcode.com/archives/Efficient_Polygon_Triangulation.shtml
public class Triangulate {    
    private static float EPSILON = 0.0000000001f;
    /// <summary>
    /// Signed area by the shoelace formula, positive for counter-clockwise order. Example:
    /// (0,0),(1,0),(0,1) gives 0.5.
    /// </summary>
    public static float Area(ref List<Vector2> contour) {
        int n = contour.Count;
        float A = 0.0f;
        for (int p = n - 1, q = 0; q < n; p = q++) {
            A += contour[p].x * contour[q].y - contour[q].x * contour[p].y;
        }
        return (A * 0.5f);
    }

    /// <summary>
    /// True when P is inside or on an edge of ABC, assuming counter-clockwise order: all three edge
    /// cross products must be non-negative.
    /// </summary>
    public static bool InsideTriangle(float Ax, float Ay,
                              float Bx, float By,
                              float Cx, float Cy,
                              float Px, float Py) {
        float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
        float cCROSSap, bCROSScp, aCROSSbp;

        ax = Cx - Bx; ay = Cy - By;
        bx = Ax - Cx; by = Ay - Cy;
        cx = Bx - Ax; cy = By - Ay;
        apx = Px - Ax; apy = Py - Ay;
        bpx = Px - Bx; bpy = Py - By;
        cpx = Px - Cx; cpy = Py - Cy;

        aCROSSbp = ax * bpy - ay * bpx;
        cCROSSap = cx * apy - cy * apx;
        bCROSScp = bx * cpy - by * cpx;

        return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
    }

    /// <summary>
    /// u, v, w and n refer to positions in V, which holds the contour indices still remaining. n is
    /// how many remain.
    /// </summary>
    public static bool Snip(ref List<Vector2> contour, int u, int v, int w, int n, ref List<int> V) {
        int p;
        float Ax, Ay, Bx, By, Cx, Cy, Px, Py;

        Ax = contour[V[u]].x;
        Ay = contour[V[u]].y;

        Bx = contour[V[v]].x;
        By = contour[V[v]].y;

        Cx = contour[V[w]].x;
        Cy = contour[V[w]].y;

        // Rejects the ear when u, v, w turn clockwise or are nearly collinear, with twice the area
        // below EPSILON.
        if (EPSILON > (((Bx - Ax) * (Cy - Ay)) - ((By - Ay) * (Cx - Ax)))) {
            return false;
        }
        // An ear is valid only if no other remaining vertex lies inside it.
        for (p = 0; p < n; p++) {
            if ((p == u) || (p == v) || (p == w)) continue;
            Px = contour[V[p]].x;
            Py = contour[V[p]].y;
            if (InsideTriangle(Ax, Ay, Bx, By, Cx, Cy, Px, Py)) return false;
        }
        return true;
    }

    /// <summary>
    /// Ear clipping. Appends three contour indices per triangle to result without clearing it.
    /// Returns false for fewer than 3 points or when no ear is found in 2*nv tries, leaving partial
    /// triangles in result.
    /// </summary>
    public static bool Process(ref List<Vector2> contour, ref List<int> result, out bool counterClockwise) {
        counterClockwise = false;
        // allocate and initialize list of Vertices in polygon
        int n = contour.Count;
        if (n < 3) {
            return false;
        }
        List<int> V = new List<int>();
        // Clockwise or zero-area input is walked in reverse so V is counter-clockwise.
        // counterClockwise reports the input's own order.
        if (0.0f < Area(ref contour)) {
            counterClockwise = true;
            for (int v = 0; v < n; v++) V.Add(v);
        } else {
            // we want a counter-clockwise polygon in V
            for (int v = 0; v < n; v++) V.Add((n - 1) - v);
        }

        int nv = n;

        //  remove nv-2 Vertices, creating 1 triangle every time
        int count = 2 * nv;   // error detection
        int m = 0;
        // Each ear removes one vertex, so n points give n-2 triangles. A square gives 2.
        for (int v = nv - 1; nv > 2; ) {
            // if we loop, it is probably a non-simple polygon
            if ((count--) <= 0) {
                //** Triangulate: ERROR - probable bad polygon!
                return false;
            }

            // three consecutive vertices in current polygon, <u,v,w>
            int u, w;
            // v carries over from the last step, and the indices wrap so u, v, w stay consecutive
            // in the shrinking V.
            u = v;
            if (nv <= u) u = 0;     // previous 
            v = u + 1;
            if (nv <= v) v = 0;     // new v    
            w = v + 1;
            if (nv <= w) w = 0;     // next    

            if (Snip(ref contour, u, v, w, nv, ref V)) {
                // Each triangle is emitted as c, b, a, the reverse of V's counter-clockwise walk.
                int a, b, c, s, t;

                // true names of the vertices
                a = V[u]; b = V[v]; c = V[w];

                //output Triangle
                result.Add(c);
                result.Add(b);
                result.Add(a);

                m++;


                // remove v from remaining polygon
                for (s = v, t = v + 1; t < nv; s++, t++) V[s] = V[t]; nv--;

                // resest error detection counter
                count = 2 * nv;
            }
        }
        return true;
    }
}
