// Stand-in for the Unity engine: Color32 value type (plain maths, written from what src/ calls).
using System;

namespace UnityEngine
{
    // RGBA colour with byte components 0..255.
    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        // Bytes 0..255 map to floats 0..1.
        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }

        // Floats are clamped to 0..1, scaled by 255 and rounded.
        public static implicit operator Color32(Color c)
        {
            return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        }

        private static byte ToByte(float f)
        {
            if (float.IsNaN(f) || f <= 0f) return 0;
            if (f >= 1f) return 255;
            return (byte)Math.Round(f * 255f, MidpointRounding.AwayFromZero);
        }
    }
}
