// Stand-in for the Unity engine: Vector4 value type (its fields, which the JSON converter writes).
namespace UnityEngine
{
    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;
    }
}
