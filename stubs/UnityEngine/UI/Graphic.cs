// Stand-in for UnityEngine.UI's graphics (Unity UI): Graphic, MaskableGraphic, Image and Text keep
// their values (colour, sprite, fill, text); nothing is drawn.

namespace UnityEngine.UI
{
    /// <summary>A UI element with a colour.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color _color = Color.white;

        public Color color { get { return _color; } set { _color = value; } }

        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public void SetNativeSize() { }
    }

    /// <summary>A graphic that masks can clip.</summary>
    public abstract class MaskableGraphic : Graphic
    {
    }

    /// <summary>A sprite on the UI.</summary>
    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite _sprite;
        [SerializeField] private float _fillAmount = 1f;

        public Sprite sprite { get { return _sprite; } set { _sprite = value; } }

        public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }
    }

    /// <summary>A text on the UI (the legacy text component).</summary>
    public class Text : MaskableGraphic
    {
        [SerializeField] private string _text = "";

        public string text { get { return _text; } set { _text = value ?? ""; } }
    }
}
