/*
 * Checks the polygon triangulator through a wrapper that supplies a fresh index list: a simple
 * polygon yields n - 2 triangles in either winding, with the winding reported, and fewer than
 * three points or a self-crossing outline are refused.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TriangulateTests
{
    static bool Process(List<Vector2> contour, out List<int> triangles, out bool counterClockwise)
    {
        triangles = new List<int>();
        return Triangulate.Process(ref contour, ref triangles, out counterClockwise);
    }

    static List<Vector2> Polygon(params float[] xy)
    {
        List<Vector2> _points = new List<Vector2>();
        for (int i = 0; i < xy.Length; i += 2)
        {
            _points.Add(new Vector2(xy[i], xy[i + 1]));
        }
        return _points;
    }

    [Fact]
    public void SimplePolygonGivesNMinusTwoTrianglesInEitherWinding()
    {
        // An L shape, counter-clockwise, with one reflex corner.
        List<Vector2> _shape = Polygon(0, 0, 2, 0, 2, 1, 1, 1, 1, 2, 0, 2);
        Assert.True(Process(_shape, out List<int> _triangles, out bool _ccw));
        Assert.True(_ccw);
        // Six corners give four triangles of three indices each.
        Assert.Equal(3 * 4, _triangles.Count);

        _shape.Reverse();
        Assert.True(Process(_shape, out _triangles, out _ccw));
        Assert.False(_ccw);
        Assert.Equal(3 * 4, _triangles.Count);
    }

    [Fact]
    public void RefusesFewerThanThreePointsAndACrossingPolygon()
    {
        Assert.False(Process(Polygon(0, 0, 1, 0), out _, out _));
        // This bow tie's edges from (0, 0) to (2, 2) and from (2, 0) to (0, 2) cross.
        Assert.False(Process(Polygon(0, 0, 2, 2, 2, 0, 0, 2), out _, out _));
    }
}
