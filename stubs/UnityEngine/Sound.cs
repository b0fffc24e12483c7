// Stand-in for the engine's (UnityEngine) audio and particles: AudioSource, AudioClip, AudioListener, ParticleSystem, ParticleEmitter; state and timing in simulated time, no output.
using System;
using System.Linq;
namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, MOD = 12, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; } = 2;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0;
        /// <summary>
        /// Always true in this stub, since clips are never loaded; in Unity it reports whether the
        /// clip's data is loaded.
        /// </summary>
        public bool isReadyToPlay => true;
        /// <summary>
        /// The stream argument is ignored and no sample data is kept; the clip only records its
        /// length, channel count and rate.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1;
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        float start, paused, oneShotUntil;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        /// <summary>
        /// Nothing is heard: playback is only a start time on the real-time clock, and isPlaying
        /// turns false once the clip's length divided by the pitch has passed.
        /// </summary>
        static float Now => Time.realtimeSinceStartup;
        float Len => clip != null ? clip.length / Math.Max(Math.Abs(pitch), 1e-3f) : 0;
        public bool isPlaying
        {
            get
            {
                if (playing && !loop && Now - start >= Len) { playing = false; paused = 0; }
                return playing || Now < oneShotUntil;
            }
        }
        public float time
        {
            get { if (!isPlaying) return paused; float t = (Now - start) * pitch; return loop && clip != null && clip.length > 0 ? t % clip.length : t; }
            set { if (playing) start = Now - value / pitch; else paused = value; }
        }
        public void Play()
        {
            if (clip == null || !enabled || !gameObject.activeInHierarchy) return;
            start = Now - (playing ? 0 : paused / pitch); paused = 0; playing = true;
        }
        public void Pause() { if (isPlaying && playing) { paused = time; playing = false; } }
        public void Stop() { playing = false; paused = 0; oneShotUntil = 0; }
        internal override void Live(bool on) { if (!on) Stop(); else if (enabled && playOnAwake) Play(); }
        internal override void Enabled(bool on) { if (!on) Stop(); else if (playOnAwake) Play(); }
    }

    public class ParticleSystem : Component
    {
        bool playing, emitting = true;
        float start;
        public float startSize { get; set; } = 1;
        public Color startColor { get; set; } = Color.white;
        public bool playOnAwake { get; set; } = true;
        public bool enableEmission { get => emitting; set => emitting = value; }
        ParticleSystem[] Tree(bool kids) => kids ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var p in Tree(withChildren)) if (!p.playing) { p.playing = true; p.start = Time.time; } }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { foreach (var p in Tree(withChildren)) p.start = Time.time; }
        internal override void Live(bool on) { if (!on) playing = false; else if (playOnAwake) Play(false); }
    }

    public struct Particle
    {
        public Vector3 position { get; set; }
        public Vector3 velocity { get; set; }
        public float size { get; set; }
        public float energy { get; set; }
        public float startEnergy { get; set; }
        public Color color { get; set; }
    }

    public class ParticleEmitter : Component
    {
        Particle[] ps = new Particle[0];
        public bool emit { get; set; } = true;
        public float minSize { get; set; } = 0.1f;
        public float maxSize { get; set; } = 0.1f;
        public float minEnergy { get; set; } = 3;
        public float maxEnergy { get; set; } = 3;
        public float minEmission { get; set; } = 50;
        public float maxEmission { get; set; } = 50;
        public Particle[] particles { get => (Particle[])ps.Clone(); set => ps = (Particle[])value.Clone(); }
        public void Emit() => Emit((int)Random.Range(minEmission, maxEmission));
        public void Emit(int count) => ps = ps.Concat(Enumerable.Range(0, count).Select(_ => New())).ToArray();
        Particle New() { float e = Random.Range(minEnergy, maxEnergy); return new Particle { position = transform.position, size = Random.Range(minSize, maxSize), energy = e, startEnergy = e, color = Color.white }; }
        public void Simulate(float t)
        {
            if (emit) Emit((int)(Random.Range(minEmission, maxEmission) * t));
            ps = ps.Select(p => { p.energy -= t; p.position += p.velocity * t; return p; }).Where(p => p.energy > 0).ToArray();
        }
    }
}
