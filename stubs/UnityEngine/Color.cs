// Plain stand-in for the Unity engine's Color: red, green, blue and alpha as floats from 0 to 1.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// A colour with alpha, each part a float (0 to 1 in use, not clamped).
    /// </summary>
    public struct Color
    {
        /// <summary>Red, green, blue and alpha.</summary>
        public float r, g, b, a;

        /// <summary>A colour from its four parts.</summary>
        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        /// <summary>An opaque colour (alpha 1).</summary>
        public Color(float r, float g, float b)
            : this(r, g, b, 1f)
        {
        }

        /// <summary>(1, 0, 0, 1).</summary>
        public static Color red
        {
            get { return new Color(1f, 0f, 0f, 1f); }
        }

        /// <summary>(0, 0, 1, 1).</summary>
        public static Color blue
        {
            get { return new Color(0f, 0f, 1f, 1f); }
        }

        /// <summary>(1, 1, 1, 1).</summary>
        public static Color white
        {
            get { return new Color(1f, 1f, 1f, 1f); }
        }

        /// <summary>(0, 0, 0, 1).</summary>
        public static Color black
        {
            get { return new Color(0f, 0f, 0f, 1f); }
        }

        /// <summary>(0.5, 0.5, 0.5, 1).</summary>
        public static Color gray
        {
            get { return new Color(0.5f, 0.5f, 0.5f, 1f); }
        }

        /// <summary>(0, 0, 0, 0).</summary>
        public static Color clear
        {
            get { return new Color(0f, 0f, 0f, 0f); }
        }

        public static Color operator +(Color x, Color y)
        {
            return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
        }

        public static Color operator -(Color x, Color y)
        {
            return new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a);
        }

        public static Color operator *(Color c, float d)
        {
            return new Color(c.r * d, c.g * d, c.b * d, c.a * d);
        }

        public static Color operator /(Color c, float d)
        {
            return new Color(c.r / d, c.g / d, c.b / d, c.a / d);
        }

        /// <summary>True when the two are nearer than 1e-5 to each other (as four-part vectors).</summary>
        public static bool operator ==(Color x, Color y)
        {
            Color d = x - y;
            return d.r * d.r + d.g * d.g + d.b * d.b + d.a * d.a < 1e-10f;
        }

        public static bool operator !=(Color x, Color y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            return other is Color c && r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(r, g, b, a);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }
}
