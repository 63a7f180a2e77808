// Stand-in for UnityEngine.AudioSource (Unity engine): it keeps its settings and plays nothing.
namespace UnityEngine
{
    /// <summary>A silent sound source.</summary>
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private float _pitch = 1f;

        public float pitch { get { return _pitch; } set { _pitch = value; } }

        public void Stop() { }
    }
}
