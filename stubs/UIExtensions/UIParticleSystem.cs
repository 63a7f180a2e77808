// Stand-in for the UI Extensions package's UIParticleSystem (UnityEngine.UI.Extensions): it shows a
// particle system on the UI; here it keeps its settings and draws nothing.
namespace UnityEngine.UI.Extensions
{
    /// <summary>Draws the particles of the object's ParticleSystem on the UI (nothing here).</summary>
    [RequireComponent(typeof(ParticleSystem))]
    public class UIParticleSystem : MaskableGraphic
    {
    }
}
