// Stand-in for Unity (UnityEngine): not the engine; no particles are simulated: a ParticleSystem keeps its settings and play state.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool m_playing = true, m_paused;
        // Start of the current play; NaN until first seen on an active GameObject (play on awake).
        float m_start = float.NaN;
        internal float shapeLength = 5f;

        public Color startColor { get; set; } = Color.white;
        public float startSize { get; set; } = 1f;
        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public ShapeModule shape => new ShapeModule(this);

        // Plays from creation (play on awake); a non-looping system ends after its duration.
        public bool isPlaying { get { Expire(); return m_playing && !m_paused; } }
        public bool isPaused => m_paused;
        void Expire()
        {
            if (float.IsNaN(m_start)) { if (gameObject == null || !gameObject.activeInHierarchy) return; m_start = Time.time; }
            if (m_playing && !m_paused && !loop && Time.time - m_start >= duration) m_playing = false;
        }

        public void Play(bool withChildren = true) { if (!m_playing || m_paused) { if (!m_paused) m_start = Time.time; m_playing = true; m_paused = false; } }
        public void Pause(bool withChildren = true) { if (m_playing) m_paused = true; }
        public void Stop(bool withChildren = true) { m_playing = false; m_paused = false; }
        public void Clear(bool withChildren = true) { }

        public struct ShapeModule
        {
            readonly ParticleSystem m_ps;
            internal ShapeModule(ParticleSystem ps) { m_ps = ps; }
            public float length { get { return m_ps.shapeLength; } set { m_ps.shapeLength = value; } }
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
        public float lengthScale { get; set; } = 2f;
    }
}
