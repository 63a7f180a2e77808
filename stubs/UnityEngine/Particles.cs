// Stand-in for UnityEngine.ParticleSystem (Unity engine): it keeps the settings that are read back
// and its playing flag (Play and Stop reach the systems below it, as in Unity); no particle is
// made, so a system is alive only while it or a system below it plays.

namespace UnityEngine
{
    /// <summary>A value of a particle setting; only ever set, so it holds nothing.</summary>
    public struct MinMaxCurve
    {
        public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(); }
    }

    /// <summary>A colour setting of particles; only ever set, so it holds nothing.</summary>
    public struct MinMaxGradient
    {
        public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(); }
    }

    /// <summary>A particle effect: Play and Stop set its flag; nothing is emitted.</summary>
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component
    {
        [SerializeField] private float _startSize = 1f;
        [SerializeField] private float _startSpeed = 5f;
        [SerializeField] private float _startRotation;
        private bool _isPlaying;

        /// <summary>The main settings; nothing reads them back, so they are not kept.</summary>
        public struct MainModule
        {
            public MinMaxCurve gravityModifier { set { } }

            public MinMaxGradient startColor { set { } }
        }

        public MainModule main { get { return new MainModule(); } }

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
