// Stand-in for Unity (UnityEngine): not the engine; no pose is sampled: Animation/Animator keep which clip or state plays, for how long, and their parameters; an Animation writes its clips' curves on local positions and enabled flags.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        // One animated property: the object at path under the animated one, its component type, the property, the keys.
        // A clip asset (<path>.asset.json) lists them as "m_Bindings".
        internal class Binding { public string path = "", type, property; public Keyframe[] keys; }
        Binding[] m_Bindings = new Binding[0];
        public AnimationClip() { name = ""; }
        // Length is the last key time of the curves set on the clip.
        public float length { get { float l = 0f; foreach (var b in m_Bindings) foreach (var k in b.keys) l = Math.Max(l, k.time); return l; } }
        public WrapMode wrapMode { get; set; }

        // Writes the curves' values at time t on the objects under root: Transform m_LocalPosition.x/y/z and a Behaviour's
        // m_Enabled (on when not 0), the properties the game's clips animate.
        internal void Sample(Transform root, float t)
        {
            foreach (var b in m_Bindings)
            {
                var target = string.IsNullOrEmpty(b.path) ? root : root.Find(b.path);
                if (target == null || b.keys == null) continue;
                float v = new AnimationCurve(b.keys).Evaluate(t);
                if (b.property.StartsWith("m_LocalPosition."))
                {
                    var p = target.localPosition;
                    p["xyz".IndexOf(b.property[b.property.Length - 1])] = v;
                    target.localPosition = p;
                }
                else if (b.property == "m_Enabled" && Resources.FindType(b.type) is Type type && target.GetComponent(type) is Behaviour behaviour)
                    behaviour.enabled = v != 0f;
            }
        }
    }

    public class RuntimeAnimatorController : Object { }

    public class AnimationState
    {
        internal Animation owner;
        internal float startTime;
        internal bool playing;
        public AnimationState(string name, AnimationClip clip) { this.name = name; this.clip = clip; }
        public string name { get; set; }
        public AnimationClip clip { get; }
        public float speed { get; set; } = 1f;
        public bool enabled { get { return playing; } set { if (value && !playing) { startTime = Time.time; } playing = value; } }
        public WrapMode wrapMode { get; set; }
        public float length => clip != null ? clip.length : 0f;
        public float time { get { return playing ? (Time.time - startTime) * speed : 0f; } set { startTime = Time.time - value / (speed == 0f ? 1f : speed); } }
        public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }

        // A state plays until its clip's end unless it wraps (Loop, PingPong, ClampForever), as in Unity.
        internal bool Running
        {
            get
            {
                if (!playing) return false;
                WrapMode w = wrapMode != WrapMode.Default ? wrapMode : owner.wrapMode != WrapMode.Default ? owner.wrapMode : clip != null ? clip.wrapMode : WrapMode.Default;
                if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return true;
                if (speed != 0f && Math.Abs(time) >= length) { playing = false; return false; }
                return true;
            }
        }
    }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_states = new List<AnimationState>();
        AnimationClip m_clip;
        // The clips a prefab gives the component (Resources paths); they become states on first use, by clip name.
        AnimationClip[] m_Animations;
        List<AnimationState> States
        {
            get
            {
                if (m_Animations != null) { var clips = m_Animations; m_Animations = null; foreach (var c in clips) if (c != null && FindState(c.name) == null) AddClip(c, c.name); }
                return m_states;
            }
        }
        AnimationState FindState(string name) => m_states.Find(s => s.name == name);

        public AnimationClip clip { get { return m_clip; } set { m_clip = value; if (value != null && this[value.name] == null) AddClip(value, value.name); } }
        public WrapMode wrapMode { get; set; }

        public AnimationState this[string name] => States.Find(s => s.name == name);
        public IEnumerator GetEnumerator() => States.ToArray().GetEnumerator();

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) throw new NullReferenceException("clip");
            var s = FindState(newName);
            if (s != null) m_states.Remove(s);
            m_states.Add(new AnimationState(newName, clip) { owner = this });
        }

        public bool isPlaying { get { foreach (var s in m_states) if (s.Running) return true; return false; } }

        public bool Play() => m_clip != null && Play(m_clip.name);
        public bool Play(string name, PlayMode mode = PlayMode.StopSameLayer)
        {
            var s = this[name];
            if (s == null) { Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!"); return false; }
            foreach (var o in m_states) if (o != s) o.playing = false;
            s.startTime = Time.time; s.playing = true;
            AnimationSampler.Add(this);
            return true;
        }

        // Applies the playing state's curves at its time; false once nothing plays (the end pose is applied then).
        internal bool Sample()
        {
            if (this == null) return false;
            foreach (var s in m_states)
            {
                if (!s.playing || s.clip == null) continue;
                bool running = s.Running;
                s.clip.Sample(transform, running ? s.time : s.length);
                return running;
            }
            return false;
        }
        public void Stop() { foreach (var s in m_states) s.playing = false; }
        public void Stop(string name) { var s = this[name]; if (s != null) s.playing = false; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, string> m_stateByLayer = new Dictionary<int, string>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            m_stateByLayer[layer < 0 ? 0 : layer] = stateName;
        }
        // Old API: stops the animator from playing.
        [Obsolete("Animator.Stop is no longer supported")]
        public void Stop() { m_stateByLayer.Clear(); }
    }

    // The hidden runner (made on first Play, kept across loads) that samples the playing animations every frame.
    internal class AnimationSampler : MonoBehaviour
    {
        static AnimationSampler runner;
        readonly List<Animation> playing = new List<Animation>();
        internal static void Add(Animation a)
        {
            if (runner == null) { var go = new GameObject("~AnimationSampler"); DontDestroyOnLoad(go); runner = go.AddComponent<AnimationSampler>(); }
            if (!runner.playing.Contains(a)) runner.playing.Add(a);
        }
        void Update() => playing.RemoveAll(a => !a.Sample());
    }
}
