// Stand-in for UnityEngine.AudioSource (Unity engine): it keeps its settings and plays nothing.
namespace UnityEngine
{
    /// <summary>A silent sound source.</summary>
    public sealed class AudioSource : Behaviour
    {
        public float pitch { get; set; } = 1f;

        public void Stop() { }
    }
}
