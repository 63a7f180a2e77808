// Stand-in for UnityEngine.UI's graphics (Unity UI): Graphic, MaskableGraphic, Image and Text keep
// their values (colour, sprite, fill, text); nothing is drawn.
using UnityEngine;

namespace UnityEngine.UI
{
    /// <summary>A UI element with a colour.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color _color = Color.white;
        [SerializeField] private bool _raycastTarget = true;
        [SerializeField] private Material _material;

        public virtual Color color { get { return _color; } set { _color = value; } }

        public virtual bool raycastTarget { get { return _raycastTarget; } set { _raycastTarget = value; } }

        public virtual Material material { get { return _material; } set { _material = value; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        public virtual void SetAllDirty() { }

        public virtual void SetVerticesDirty() { }

        public virtual void SetNativeSize() { }

        /// <summary>Sets the alpha at once: the stand-in draws nothing, so there is no fade to wait for.</summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            var c = color;
            c.a = alpha;
            color = c;
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            color = useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, color.a);
        }
    }

    /// <summary>A graphic that masks can clip.</summary>
    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] private bool _maskable = true;

        public bool maskable { get { return _maskable; } set { _maskable = value; } }
    }

    /// <summary>A sprite on the UI.</summary>
    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite _sprite;
        [SerializeField] private Sprite _overrideSprite;
        [SerializeField] private float _fillAmount = 1f;
        [SerializeField] private Type _type = Type.Simple;
        [SerializeField] private bool _preserveAspect;
        [SerializeField] private FillMethod _fillMethod = FillMethod.Radial360;
        [SerializeField] private int _fillOrigin;
        [SerializeField] private bool _fillClockwise = true;

        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        public enum FillMethod
        {
            Horizontal,
            Vertical,
            Radial90,
            Radial180,
            Radial360
        }

        public Sprite sprite { get { return _sprite; } set { _sprite = value; } }

        public Sprite overrideSprite { get { return _overrideSprite ?? _sprite; } set { _overrideSprite = value; } }

        public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }

        public Type type { get { return _type; } set { _type = value; } }

        public bool preserveAspect { get { return _preserveAspect; } set { _preserveAspect = value; } }

        public FillMethod fillMethod { get { return _fillMethod; } set { _fillMethod = value; } }

        public int fillOrigin { get { return _fillOrigin; } set { _fillOrigin = value; } }

        public bool fillClockwise { get { return _fillClockwise; } set { _fillClockwise = value; } }
    }

    /// <summary>A text on the UI (the legacy text component).</summary>
    public class Text : MaskableGraphic
    {
        [SerializeField] private string _text = "";
        [SerializeField] private int _fontSize = 14;

        public virtual string text { get { return _text; } set { _text = value ?? ""; } }

        public int fontSize { get { return _fontSize; } set { _fontSize = value; } }
    }
}
