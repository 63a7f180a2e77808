// Stand-in for TextMesh Pro (TMPro): text components that keep their text and colour; the text
// information counts the lines of the text (no layout is done, so there is no wrapping).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>What the text component knows about its laid-out text.</summary>
    public class TMP_TextInfo
    {
        public int lineCount;
    }

    /// <summary>Base of the TextMesh Pro texts.</summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string _text = "";
        private readonly TMP_TextInfo _textInfo = new TMP_TextInfo();

        public string text { get { return _text; } set { _text = value ?? ""; } }

        public void SetText(string sourceText) { text = sourceText; }

        /// <summary>The line count of the text as it stood at the last ForceMeshUpdate.</summary>
        public TMP_TextInfo textInfo { get { return _textInfo; } }

        /// <summary>Brings textInfo up to date with the text.</summary>
        public void ForceMeshUpdate()
        {
            _textInfo.lineCount = _text.Length == 0 ? 0 : _text.Split('\n').Length;
        }
    }

    /// <summary>A TextMesh Pro text on the UI.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
