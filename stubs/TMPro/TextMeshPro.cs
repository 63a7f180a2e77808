// Stand-in for TextMesh Pro (TMPro): text components that keep their text and colour.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>Base of the TextMesh Pro texts.</summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string _text = "";

        public virtual string text { get { return _text; } set { _text = value ?? ""; } }
    }

    /// <summary>A TextMesh Pro text on the UI.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
