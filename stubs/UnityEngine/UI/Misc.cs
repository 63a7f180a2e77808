// Stand-in for the other UnityEngine.UI components that the game names (Unity UI): RawImage,
// RectMask2D, Outline and GraphicRaycaster keep their settings; nothing is drawn, clipped or hit.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A texture on the UI.</summary>
    public class RawImage : MaskableGraphic
    {
    }

    /// <summary>Clips its children to its rectangle (nothing is clipped here).</summary>
    public class RectMask2D : UIBehaviour
    {
        public void PerformClipping() { }
    }

    /// <summary>Base of the effects that change a graphic's mesh.</summary>
    public abstract class BaseMeshEffect : UIBehaviour
    {
    }

    /// <summary>A shadow under a graphic.</summary>
    public class Shadow : BaseMeshEffect
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }

    /// <summary>An outline around a graphic.</summary>
    public class Outline : Shadow
    {
    }

    /// <summary>Finds the graphics under a pointer; the stand-in has no pointer to follow.</summary>
    public class GraphicRaycaster : BaseRaycaster
    {
    }
}
