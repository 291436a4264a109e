// Stand-in for the Unity engine's audio (AudioClip, AudioSource, AudioListener) and ParticleSystem:
// silent and invisible placeholders that hold their values; a sound "plays" for its clip's length.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; set; }
    }

    public sealed class AudioListener : Behaviour { }

    // Playback is timed in real time: a non-looping clip ends once its length has passed.
    public sealed class AudioSource : Behaviour
    {
        float m_End;
        bool m_Playing, m_Looping;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }

        static float Now => Time.realtimeSinceStartup;

        // A looping Play runs until stopped; a one-shot ignores loop.
        public bool isPlaying
        {
            get
            {
                if (m_Playing && !(m_Looping && loop) && Now >= m_End) m_Playing = false;
                return m_Playing;
            }
        }

        public void Play()
        {
            if (clip == null) return;
            m_Playing = m_Looping = true;
            m_End = Now + clip.length;
        }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null) return;
            if (!isPlaying) { m_Looping = false; m_End = Now; }
            m_End = System.Math.Max(m_End, Now + clip.length);
            m_Playing = true;
        }
        public void Stop() { m_Playing = false; }
    }

    public sealed class ParticleSystem : Component
    {
        bool m_Playing, m_Paused;

        public bool enableEmission { get; set; } = true;
        public Color startColor { get; set; } = Color.white;
        public float startSize { get; set; } = 1f;
        public float startSpeed { get; set; } = 5f;
        public float gravityModifier { get; set; }

        public bool isPlaying => m_Playing && !m_Paused;

        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public void Play(bool withChildren = true) { foreach (var p in Systems(withChildren)) { p.m_Playing = true; p.m_Paused = false; } }
        public void Stop(bool withChildren = true) { foreach (var p in Systems(withChildren)) { p.m_Playing = false; p.m_Paused = false; } }
        public void Pause(bool withChildren = true) { foreach (var p in Systems(withChildren)) if (p.m_Playing) p.m_Paused = true; }
        public void Clear(bool withChildren = true) { }
    }
}
