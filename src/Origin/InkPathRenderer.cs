using System.Collections.Generic;
using UnityEngine;

namespace Origin
{
    /// <summary>
    /// Shows the line being drawn through the LineRenderer beside it.
    /// </summary>
    public class InkPathRenderer : MonoBehaviour
    {
        /// <summary>
        /// width is the half-width of the line, so the stroke is twice as wide.
        /// </summary>
        public void SetLineWidth(float width)
        {
            GetComponent<LineRenderer>().SetWidth(width * 2, width * 2);
        }

        public void UpdatePath(List<Vector2> points)
        {
            LineRenderer _line = GetComponent<LineRenderer>();
            _line.SetVertexCount(points.Count);
            for (int i = 0; i < points.Count; i++)
            {
                _line.SetPosition(i, points[i]);
            }
        }
    }
}
