// Stand-in for the Unity engine: Rect value type (plain maths, written from what src/ calls).
namespace UnityEngine
{
    // Axis-aligned rectangle given by its corner (x, y) and its width and height.
    public struct Rect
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
    }
}
