// Stand-in for the Unity engine: Rect value type (plain maths, written from what src/ calls).
using System;
using System.Globalization;

namespace UnityEngine
{
    // Axis-aligned rectangle given by its corner (x, y) and its width and height.
    public struct Rect : IEquatable<Rect>
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Vector2 size
        {
            get { return new Vector2(width, height); }
            set { width = value.x; height = value.y; }
        }

        public static bool operator ==(Rect l, Rect r)
        {
            return l.x == r.x && l.y == r.y && l.width == r.width && l.height == r.height;
        }
        public static bool operator !=(Rect l, Rect r) { return !(l == r); }

        public bool Equals(Rect other)
        {
            return x.Equals(other.x) && y.Equals(other.y) && width.Equals(other.width) && height.Equals(other.height);
        }
        public override bool Equals(object other) { return other is Rect r && Equals(r); }
        public override int GetHashCode() { return HashCode.Combine(x, y, width, height); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0}, y:{1}, width:{2}, height:{3})", x, y, width, height);
        }
    }
}
