// Stand-in for the Unity engine (ParticleSystem module): play state, emission settings and a particle count advanced with game time; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Component
    {
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float startLifetimeMultiplier { get { return ps.lifetimeMultiplier; } set { ps.lifetimeMultiplier = value; } }
            public float startSizeMultiplier { get { return ps.sizeMultiplier; } set { ps.sizeMultiplier = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get { return ps.emissionEnabled; } set { ps.Advance(); ps.emissionEnabled = value; } }
        }

        bool playing;
        bool paused;
        float elapsed;
        float lastTime;
        float carry;
        List<float> lives = new List<float>();

        internal float duration = 5f;
        internal bool loop = true;
        internal float startLifetime = 5f;
        internal float lifetimeMultiplier = 1f;
        internal float sizeMultiplier = 1f;
        internal float simulationSpeed = 1f;
        internal int maxParticles = 1000;
        internal bool emissionEnabled = true;
        internal float rate = 10f;

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public float emissionRate { get { return rate; } set { Advance(); rate = value; } }
        public bool enableEmission { get { return emissionEnabled; } set { Advance(); emissionEnabled = value; } }
        public bool isPlaying { get { Advance(); return playing && !paused; } }

        internal void Advance()
        {
            float now = Time.time;
            float dt = (now - lastTime) * simulationSpeed;
            lastTime = now;
            if (dt <= 0f || paused) return;
            var left = new List<float>();
            foreach (float life in lives)
            {
                if (life > dt) left.Add(life - dt);
            }
            if (playing)
            {
                float emitTime = loop ? dt : Mathf.Max(0f, Mathf.Min(dt, duration - elapsed));
                if (emissionEnabled)
                {
                    carry += rate * emitTime;
                    for (; carry >= 1f; carry -= 1f)
                    {
                        if (left.Count < maxParticles) left.Add(startLifetime * lifetimeMultiplier);
                    }
                }
                elapsed += dt;
                if (loop && elapsed >= duration) elapsed %= duration;
                // A non-looping system stops playing as soon as its duration ends, even with
                // particles still alive; Unity keeps isPlaying true until the last particle has
                // died.
                if (!loop && elapsed >= duration) playing = false;
            }
            lives = left;
        }

        IEnumerable<ParticleSystem> Targets(bool withChildren)
        {
            if (!withChildren) return new[] { this };
            return GetComponentsInChildren<ParticleSystem>(true);
        }

        public void Play(bool withChildren = true)
        {
            foreach (var ps in Targets(withChildren))
            {
                ps.Advance();
                if (!ps.playing)
                {
                    ps.elapsed = 0f;
                    ps.carry = 0f;
                }
                ps.playing = true;
                ps.paused = false;
            }
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var ps in Targets(withChildren))
            {
                ps.Advance();
                ps.playing = false;
                ps.paused = false;
                ps.elapsed = 0f;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.lives = new List<float>();
            }
        }

        public void Clear(bool withChildren = true)
        {
            foreach (var ps in Targets(withChildren))
            {
                ps.Advance();
                ps.lives = new List<float>();
            }
        }
    }
}
