// Stand-in for TextMesh Pro's input field (TMPro): it keeps its text and tells its onValueChanged
// listeners when the text changes; a test ends an edit by invoking onEndEdit.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>Checks each typed character of an input field.</summary>
    public abstract class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }

    /// <summary>A text input field.</summary>
    public class TMP_InputField : Selectable
    {
        /// <summary>Checks a typed character: returns it, another one, or '\0' to drop it.</summary>
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        /// <summary>The event of a text change.</summary>
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        /// <summary>The event of the end of an edit.</summary>
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string _text = "";
        [SerializeField] private OnChangeEvent _onValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent _onEndEdit = new SubmitEvent();

        public OnValidateInput onValidateInput { get; set; }

        public OnChangeEvent onValueChanged { get { return _onValueChanged; } }

        public SubmitEvent onEndEdit { get { return _onEndEdit; } }

        public string text
        {
            get { return _text; }
            set
            {
                var newText = value ?? "";
                if (newText == _text) return;
                _text = newText;
                _onValueChanged.Invoke(_text);
            }
        }
    }
}
