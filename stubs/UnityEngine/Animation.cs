// Stand-in for the Unity engine's animation types (legacy Animation with its clips and states, Animator,
// AnimationCurve). No poses are computed: states keep time against Time.time so that playback starts,
// loops and ends as in Unity; clip events whose time is passed are sent to the object, as Unity sends them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName = string.Empty;
        public string stringParameter = string.Empty;
        public float floatParameter;
        public int intParameter;
    }

    public sealed class AnimationClip : Object
    {
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
        public float length { get; set; }
        public float frameRate { get; set; } = 30f;
        public WrapMode wrapMode { get; set; }
        public AnimationEvent[] events { get => m_Events.ToArray(); set { m_Events.Clear(); if (value != null) m_Events.AddRange(value); } }
        public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); m_Events.Sort((a, b) => a.time.CompareTo(b.time)); }
    }

    public sealed class AnimationState
    {
        float m_Time, m_Clock;
        bool m_Enabled;
        internal readonly List<AnimationEvent> m_Due = new List<AnimationEvent>();   // passed, not sent yet

        internal AnimationState(AnimationClip clip, string name, WrapMode mode) { this.clip = clip; this.name = name; wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : mode; }

        public AnimationClip clip { get; }
        public string name { get; set; }
        public float length => clip.length;
        public float speed { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public bool enabled { get { Advance(); return m_Enabled; } set { Advance(); m_Enabled = value; } }
        public float time { get { Advance(); return m_Time; } set { Advance(); m_Time = value; } }
        public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }

        // Moves time on by the game time passed since the last look; a Once clip that reaches its
        // end stops and rewinds, ClampForever holds at the end, Loop and PingPong run on.
        void Advance()
        {
            float now = Time.time, dt = now - m_Clock;
            m_Clock = now;
            if (!m_Enabled || dt <= 0f) return;
            float from = m_Time;
            m_Time += dt * speed;
            Passed(from, m_Time);
            bool past = speed >= 0f ? m_Time >= length : m_Time <= 0f;
            if (!past || wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong) return;
            if (wrapMode == WrapMode.ClampForever) { m_Time = speed >= 0f ? length : 0f; return; }
            m_Enabled = false;
            m_Time = 0f;
        }

        // Events with from <= time < to (every turn of a looping clip; a clip's end event once it is reached).
        void Passed(float from, float to)
        {
            if (speed <= 0f || length <= 0f && to <= from) return;
            bool loop = (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong) && length > 0f;
            int last = loop ? (int)(to / length) : 0;
            foreach (var e in clip.events)
                for (int k = loop ? (int)(from / length) : 0; k <= last; k++)
                {
                    float t = k * length + e.time;
                    if (t >= from && (t < to || !loop && t <= to && to >= length)) m_Due.Add(e);
                }
        }

        internal void Start(float fromTime) { m_Clock = Time.time; m_Time = fromTime; m_Enabled = true; }
        internal void Halt() { m_Clock = Time.time; m_Enabled = false; m_Time = 0f; }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_States = new List<AnimationState>();
        readonly List<string> m_Queue = new List<string>();
        AnimationClip m_Clip;
        WrapMode m_WrapMode;

        public AnimationClip clip { get => m_Clip; set { m_Clip = value; if (value != null && GetState(value.name) == null) AddClip(value, value.name); } }
        public AnimationCullingType cullingType { get; set; }
        public WrapMode wrapMode { get => m_WrapMode; set { m_WrapMode = value; foreach (var s in m_States) s.wrapMode = value; } }

        // The clips the prefab puts on it: "m_Animations": [{"name": "Attack", "length": 0.5, "events": [{"time": 0.25, "functionName": "Hit"}]}].
        [Serializable] public class ClipData { public string name; public float length; public WrapMode wrapMode; public AnimationEvent[] events; }
        ClipData[] m_Animations;

        AnimationState GetState(string name)
        {
            if (m_Animations != null) { var clips = m_Animations; m_Animations = null; foreach (var d in clips) AddClip(new AnimationClip { name = d.name, length = d.length, wrapMode = d.wrapMode, events = d.events }, d.name); }
            return m_States.Find(s => s.name == name);
        }
        public AnimationState this[string name] => GetState(name);
        public AnimationClip GetClip(string name) => GetState(name)?.clip;
        public IEnumerator GetEnumerator() => m_States.ToArray().GetEnumerator();

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            RemoveClip(newName);
            m_States.Add(new AnimationState(clip, newName, m_WrapMode));
        }
        public void RemoveClip(string clipName) { m_States.RemoveAll(s => s.name == clipName); }

        // Queued clips start once nothing else plays.
        void RunQueue()
        {
            while (m_Queue.Count > 0 && !m_States.Exists(s => s.enabled))
            {
                string next = m_Queue[0];
                m_Queue.RemoveAt(0);
                Play(next);
            }
        }

        public bool isPlaying { get { RunQueue(); return m_States.Exists(s => s.enabled); } }
        public bool IsPlaying(string name) { RunQueue(); return GetState(name)?.enabled ?? false; }

        public bool Play() => m_Clip != null && Play(m_Clip.name);
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationState st = GetState(animation);
            if (st == null) return false;
            // The mode argument is never read: every other state is halted (and rewound) whatever
            // its layer, while Unity with StopSameLayer stops only the states on the same layer.
            foreach (var s in m_States) if (s != st) s.Halt();
            // As Unity: a clip that is already playing goes on without rewinding.
            if (!st.enabled) st.Start(st.speed >= 0f ? 0f : st.length);
            return true;
        }
        /// <summary>
        /// fadeLength and mode are ignored, so the clip starts at once and the others stop at once,
        /// where Unity blends them over fadeLength seconds.
        /// </summary>
        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) => Play(animation, mode);

        public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationState st = GetState(animation);
            if (st == null) return null;
            if (queue == QueueMode.PlayNow || !isPlaying) { m_Queue.Clear(); Play(animation, mode); }
            else m_Queue.Add(animation);
            return st;
        }
        public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer)
            => PlayQueued(animation, queue, mode);

        // Each frame the playing states move on and the events they passed go to the object's scripts.
        void Update()
        {
            foreach (var st in m_States.ToArray())
            {
                _ = st.enabled;
                while (st.m_Due.Count > 0 && gameObject.activeInHierarchy)
                {
                    var e = st.m_Due[0];
                    st.m_Due.RemoveAt(0);
                    gameObject.SendMessage(e.functionName, e, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        public void Stop() { m_Queue.Clear(); foreach (var s in m_States) s.Halt(); }
        public void Stop(string name) => GetState(name)?.Halt();
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    // Holds its controller, speed, parameters and the state last asked to play.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();

        // The controller's clips the prefab gives it: "m_Controller": [{"name": "Run", "length": 1.5}].
        Animation.ClipData[] m_Controller;
        RuntimeAnimatorController m_Runtime;
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Runtime ??= m_Controller == null ? null : new RuntimeAnimatorController { animationClips = Array.ConvertAll(m_Controller, d => new AnimationClip { name = d.name, length = d.length }) };
            set => m_Runtime = value;
        }
        public float speed { get; set; } = 1f;
        public string currentStateName { get; private set; }

        /// <summary>
        /// Only the name is recorded: layer and normalizedTime are ignored and no state machine
        /// runs, so nothing plays and no clip events are sent, unlike Unity.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            currentStateName = stateName;
        }

        /// <summary>
        /// Any parameter name is accepted, and a trigger stays true until ResetTrigger because
        /// nothing here consumes it; in Unity a transition that uses a trigger clears it, and a
        /// name the controller lacks only logs a warning.
        /// </summary>
        public void SetTrigger(string name) => m_Params[name] = true;
        public void ResetTrigger(string name) => m_Params[name] = false;
        public void SetBool(string name, bool value) => m_Params[name] = value;
        public bool GetBool(string name) => m_Params.TryGetValue(name, out object v) && v is bool b && b;
        public void SetFloat(string name, float value) => m_Params[name] = value;
        public float GetFloat(string name) => m_Params.TryGetValue(name, out object v) && v is float f ? f : 0f;
        public void SetInteger(string name, int value) => m_Params[name] = value;
        public int GetInteger(string name) => m_Params.TryGetValue(name, out object v) && v is int i ? i : 0;
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    // A curve of keys joined by cubic Hermite segments (each key's in/out tangents), as Unity evaluates it.
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public WrapMode preWrapMode = WrapMode.ClampForever;
        public WrapMode postWrapMode = WrapMode.ClampForever;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time)); }
        public AnimationCurve() : this(new Keyframe[0]) { }

        static float Wrap(float t, float start, float len, WrapMode mode)
        {
            if (len <= 0f) return start;
            if (mode == WrapMode.Loop) { float r = (t - start) % len; return start + (r < 0f ? r + len : r); }
            if (mode == WrapMode.PingPong)
            {
                float r = (t - start) % (2f * len);
                if (r < 0f) r += 2f * len;
                return start + (r > len ? 2f * len - r : r);
            }
            return t;
        }

        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            Keyframe first = keys[0], last = keys[keys.Length - 1];
            float len = last.time - first.time;
            if (time < first.time) time = Wrap(time, first.time, len, preWrapMode);
            else if (time > last.time) time = Wrap(time, first.time, len, postWrapMode);
            if (time <= first.time) return first.value;
            if (time >= last.time) return last.value;
            int i = 0;
            while (i < keys.Length - 2 && time >= keys[i + 1].time) i++;
            Keyframe k0 = keys[i], k1 = keys[i + 1];
            float dt = k1.time - k0.time;
            if (dt <= 0f || float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * k0.outTangent * dt
                 + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * k1.inTangent * dt;
        }
    }
}
