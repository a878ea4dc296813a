// Stand-in for Unity (UnityEngine): not the engine; AnimationCurve/Keyframe/WrapMode and Gradient (keys kept, Evaluate interpolates linearly).
using System;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] m_keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public Keyframe[] keys { get { return (Keyframe[])m_keys.Clone(); } set { m_keys = (Keyframe[])(value ?? new Keyframe[0]).Clone(); Array.Sort(m_keys, (a, b) => a.time.CompareTo(b.time)); } }
        public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
        public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

        /// <summary>
        /// Each Keyframe stores tangents, but Evaluate never reads them. Unity uses the tangents to
        /// shape each segment, so a curve with nonzero tangents gives different values here.
        /// </summary>
        public float Evaluate(float t)
        {
            int n = m_keys.Length;
            if (n == 0) return 0f;
            if (n == 1) return m_keys[0].value;
            float t0 = m_keys[0].time, t1 = m_keys[n - 1].time, len = t1 - t0;
            if (len > 0f)
            {
                WrapMode w = t < t0 ? preWrapMode : t > t1 ? postWrapMode : WrapMode.Clamp;
                if (w == WrapMode.Loop) t = t0 + Mathf.Repeat(t - t0, len);
                else if (w == WrapMode.PingPong) t = t0 + Mathf.PingPong(t - t0, len);
            }
            if (t <= t0) return m_keys[0].value;
            if (t >= t1) return m_keys[n - 1].value;
            for (int i = 1; i < n; i++)
                if (t <= m_keys[i].time)
                {
                    Keyframe a = m_keys[i - 1], b = m_keys[i];
                    float span = b.time - a.time;
                    return span <= 0f ? b.value : a.value + (b.value - a.value) * (t - a.time) / span;
                }
            return m_keys[n - 1].value;
        }
    }

    public struct GradientColorKey
    {
        public Color color; public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha, time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        GradientColorKey[] m_color = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_alpha = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        public GradientColorKey[] colorKeys { get { return (GradientColorKey[])m_color.Clone(); } set { m_color = (GradientColorKey[])(value ?? new GradientColorKey[0]).Clone(); Array.Sort(m_color, (a, b) => a.time.CompareTo(b.time)); } }
        public GradientAlphaKey[] alphaKeys { get { return (GradientAlphaKey[])m_alpha.Clone(); } set { m_alpha = (GradientAlphaKey[])(value ?? new GradientAlphaKey[0]).Clone(); Array.Sort(m_alpha, (a, b) => a.time.CompareTo(b.time)); } }

        public Color Evaluate(float t)
        {
            Color c = Lerp(m_color.Length, i => m_color[i].time, i => (Vector4)m_color[i].color, t, Color.white);
            c.a = Lerp(m_alpha.Length, i => m_alpha[i].time, i => new Vector4(m_alpha[i].alpha, 0, 0, 0), t, new Vector4(1, 0, 0, 0)).x;
            return c;
        }
        static Vector4 Lerp(int n, Func<int, float> time, Func<int, Vector4> val, float t, Vector4 dflt)
        {
            if (n == 0) return dflt;
            if (t <= time(0)) return val(0);
            for (int i = 1; i < n; i++)
                if (t <= time(i)) { float span = time(i) - time(i - 1); return span <= 0f ? val(i) : Vector4.Lerp(val(i - 1), val(i), (t - time(i - 1)) / span); }
            return val(n - 1);
        }
    }
}
