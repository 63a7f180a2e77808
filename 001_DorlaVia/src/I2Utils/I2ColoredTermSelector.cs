using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DorlaVia.I2Utils
{
    /// <summary>
    /// A term with the text colour and the outline colour to show it in; each colour is applied only
    /// when its Use flag is set, otherwise the text keeps the colour it has.
    /// </summary>
    [Serializable]
    public class I2ColoredTermSelector : I2TermSelector
    {
        public bool UseColor;
        public Color Color = Color.white;
        public bool UseSecondaryColor;
        public Color SecondaryColor = Color.black;

        public I2ColoredTermSelector()
        {
        }

        public I2ColoredTermSelector(bool useColor, Color color, bool useSecondaryColor, Color secondaryColor)
        {
            UseColor = useColor;
            Color = color;
            UseSecondaryColor = useSecondaryColor;
            SecondaryColor = secondaryColor;
        }

        /// <summary>
        /// The secondary colour goes to the Outline beside the text, when there is one.
        /// </summary>
        public void UpdateColor(TextMeshProUGUI text)
        {
            if (text == null)
            {
                return;
            }
            if (UseColor)
            {
                text.color = Color;
            }
            if (UseSecondaryColor)
            {
                var outline = text.GetComponent<Outline>();
                if (outline != null)
                {
                    outline.effectColor = SecondaryColor;
                }
            }
        }
    }
}
