// Stand-in for the Unity engine: ParticleSystem and its modules (values only; a system plays for its duration).
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) { this.constant = constant; }

            public float constant { get; set; }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Gradient gradient) { this.gradient = gradient; }

            public Gradient gradient { get; set; }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
        }

        // The modules are views on their system: setting a property on a copy changes the system.
        public struct MainModule
        {
            private readonly ParticleSystem ps;

            internal MainModule(ParticleSystem ps) { this.ps = ps; }

            /// <summary>
            /// Read-only here, while Unity's MainModule.duration can also be set while the system
            /// is stopped.
            /// </summary>
            public float duration { get { return ps.duration; } }
            public MinMaxCurve startSize { get { return ps.startSize; } set { ps.startSize = value; } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem ps;

            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }

            public bool enabled { get { return ps.emissionEnabled; } set { ps.emissionEnabled = value; } }
        }

        public struct ColorOverLifetimeModule
        {
            private readonly ParticleSystem ps;

            internal ColorOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }

            public bool enabled { get { return ps.colorEnabled; } set { ps.colorEnabled = value; } }
            public MinMaxGradient color { get { return ps.colorGradient; } set { ps.colorGradient = value; } }
        }

        private float duration = 5f;
        private bool loop = true;
        private MinMaxCurve startSize = new MinMaxCurve(1f);
        private bool emissionEnabled = true;
        private bool colorEnabled;
        private MinMaxGradient colorGradient;
        [NonSerialized] private bool playing;
        [NonSerialized] private float playStart;
        [NonSerialized] private Particle[] particles;

        public Color startColor { get; set; } = Color.white;
        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }

        // From Play until main.duration has passed in scaled time, or until Stop if looping.
        public bool isPlaying { get { return playing && (loop || Time.time - playStart < duration); } }

        public void Play()
        {
            if (isPlaying) return;
            playing = true;
            playStart = Time.time;
        }

        public void Stop() { playing = false; }

        /// <summary>
        /// Only particles given to SetParticles are ever returned here, since playing emits
        /// nothing; in Unity a playing system spawns and simulates its own particles.
        /// </summary>
        public int GetParticles(Particle[] buffer)
        {
            if (particles == null) return 0;
            int n = Math.Min(buffer.Length, particles.Length);
            Array.Copy(particles, buffer, n);
            return n;
        }

        public void SetParticles(Particle[] source, int size)
        {
            particles = new Particle[size];
            Array.Copy(source, particles, size);
        }
    }
}
