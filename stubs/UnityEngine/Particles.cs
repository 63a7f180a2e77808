// Stand-in for UnityEngine.ParticleSystem (Unity engine): it keeps its settings and its playing
// flag (Play and Stop reach the systems below it, as in Unity); no particle is made, so a system
// is alive only while it or a system below it plays.
using System;

namespace UnityEngine
{
    /// <summary>A value of a particle setting (a constant here).</summary>
    [Serializable]
    public struct MinMaxCurve
    {
        public float constant;

        public MinMaxCurve(float constant) { this.constant = constant; }

        public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
    }

    /// <summary>A colour setting of particles: a colour or a gradient.</summary>
    [Serializable]
    public struct MinMaxGradient
    {
        public Color color;
        public Gradient gradient;

        public MinMaxGradient(Color color)
        {
            this.color = color;
            gradient = null;
        }

        public MinMaxGradient(Gradient gradient)
        {
            color = Color.white;
            this.gradient = gradient;
        }

        public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }

        public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
    }

    /// <summary>A particle effect: Play and Stop set its flag; nothing is emitted.</summary>
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component
    {
        [SerializeField] private float _startSize = 1f;
        [SerializeField] private float _startSpeed = 5f;
        [SerializeField] private float _startRotation;
        [SerializeField] private MinMaxCurve _gravityModifier;
        [SerializeField] private MinMaxGradient _startColor = Color.white;
        private bool _isPlaying;

        /// <summary>The main settings; a copy that writes through to the system.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system) { _system = system; }

            public MinMaxCurve gravityModifier
            {
                get { return _system._gravityModifier; }
                set { _system._gravityModifier = value; }
            }

            public MinMaxGradient startColor
            {
                get { return _system._startColor; }
                set { _system._startColor = value; }
            }
        }

        public MainModule main { get { return new MainModule(this); } }

        public float startSize { get { return _startSize; } set { _startSize = value; } }

        public float startSpeed { get { return _startSpeed; } set { _startSpeed = value; } }

        public float startRotation { get { return _startRotation; } set { _startRotation = value; } }

        /// <summary>Starts this system and the systems below it.</summary>
        public void Play()
        {
            foreach (var system in GetComponentsInChildren<ParticleSystem>(true)) system._isPlaying = true;
        }

        /// <summary>Stops this system and the systems below it.</summary>
        public void Stop()
        {
            foreach (var system in GetComponentsInChildren<ParticleSystem>(true)) system._isPlaying = false;
        }

        /// <summary>Whether this system or one below it still plays (a system that plays nothing has no live particles).</summary>
        public bool IsAlive() { return IsAlive(true); }

        public bool IsAlive(bool withChildren)
        {
            if (!withChildren) return _isPlaying;
            foreach (var system in GetComponentsInChildren<ParticleSystem>(true))
            {
                if (system._isPlaying) return true;
            }
            return false;
        }
    }

    /// <summary>Draws a particle system (nothing here).</summary>
    public sealed class ParticleSystemRenderer : Renderer
    {
    }
}
