// Stand-in for the Unity engine: the other built-in components the scripts use (Canvas, Camera,
// colliders, AudioSource, AudioListener) and the small enums. No rendering and no sound device.
namespace UnityEngine
{
    /// <summary>
    /// Imitates the engine's built-in components mostly as holders of set values; only AudioSource
    /// keeps state over frames, with Tick advancing its time and then wrapping or stopping it at
    /// the clip's length.
    /// </summary>
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum WrapMode { Default, Once, Loop }
    public enum PlayMode { StopSameLayer, StopAll }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    // Holds named clips; playing one has no visible effect here.
    public class Animation : Behaviour
    {
        readonly System.Collections.Generic.Dictionary<string, AnimationClip> m_clips = new System.Collections.Generic.Dictionary<string, AnimationClip>();
        public WrapMode wrapMode { get; set; }
        public AnimationClip GetClip(string name) { return m_clips.TryGetValue(name, out AnimationClip c) ? c : null; }
        public bool Play(string name, PlayMode mode) { return m_clips.ContainsKey(name); }
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;
        public Color backgroundColor { get; set; }
        public RenderTexture targetTexture { get; set; }
    }

    public class Collider2D : Behaviour { }
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public class AudioListener : Behaviour { }

    // Plays a clip for its length in frame time; loops when asked.
    public class AudioSource : Behaviour
    {
        float m_time;
        bool m_playing;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1;
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get { return m_playing; } }
        public float time { get { return m_time; } set { m_time = value; } }

        /// <summary>
        /// Unlike Unity, which outputs sound, this only logs the clip and restarts the time at 0.
        /// </summary>
        public void Play()
        {
            m_time = 0;
            m_playing = clip != null;
            if (m_playing) Debug.Log(name + ": plays " + clip.name + (loop ? " in a loop" : ""));
        }
        public void Stop() { m_playing = false; m_time = 0; }
        public void Pause() { m_playing = false; }

        internal override void Tick(float dt)
        {
            if (!m_playing || !enabled) return;
            m_time += dt;
            if (m_time < clip.length) return;
            if (loop) m_time = clip.length > 0 ? m_time % clip.length : 0;
            else { m_playing = false; m_time = 0; }
        }
    }
}
