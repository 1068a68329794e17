// Plain stand-in for the Unity engine's Rect: a screen rectangle (GUI space, y down).
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// A rectangle by its top-left corner, width and height.
    /// </summary>
    public struct Rect
    {
        /// <summary>Left edge, top edge, width and height.</summary>
        public float x, y, width, height;

        /// <summary>A rectangle from its corner and size.</summary>
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        /// <summary>Left edge.</summary>
        public float xMin
        {
            get { return x; }
        }

        /// <summary>Top edge.</summary>
        public float yMin
        {
            get { return y; }
        }

        /// <summary>Right edge.</summary>
        public float xMax
        {
            get { return x + width; }
        }

        /// <summary>Bottom edge.</summary>
        public float yMax
        {
            get { return y + height; }
        }

        /// <summary>True when the point is inside: left and top edges included, right and bottom not.</summary>
        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
        }
    }
}
