/*
 * Shows an integer value over a maximum in a TextMeshPro label and rewrites the text whenever
 * either one changes. The Value and Maximum setters each redraw on their own, so setting them one
 * after the other can briefly leave the value above the maximum and log an error.
 * SetValueAndMaximum assigns both before a single redraw.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.UI
{
    using TMPro;
    using UnityEngine.UI;

    public class ValueFractionDisplay : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _displayText;

        private int _value = 0;
        public string Delimiter = " / ";

        public int Value
        {
            get { return _value; }
            set
            {
                _value = value;
                UpdateDisplayText();
            }
        }

        private int _maximum = 0;

        public int Maximum
        {
            get { return _maximum; }
            set
            {
                _maximum = value;
                UpdateDisplayText();
            }
        }

        /// <summary>
        /// A value above the maximum is clamped down before both are stored. For example, (7, 5)
        /// logs an error and shows "5 / 5".
        /// </summary>
        public void SetValueAndMaximum(int value, int maximum)
        {
            if(value > maximum)
            {
                Debug.LogError("Displayed value  (" + value + ")is higher than displayed maximum(" + maximum + "). Clamping.");

                value = maximum;
            }

            _value = value;
            _maximum = maximum;

            UpdateDisplayText();
        }

        private void UpdateDisplayText()
        {
            if(_value > _maximum)
            {
                Debug.LogError("Displayed value is higher than displayed maximum. You can use SetValueAndMaximum() to set them at the same time.");
            }

            // The format indices put the delimiter between the value and the maximum. A maximum of
            // Int32.MaxValue renders as "-", so value 3 shows as "3 / -" with the default
            // delimiter.
            _displayText.text = string.Format("{0}{2}{1}", _value, (_maximum != Int32.MaxValue) ? _maximum.ToString() : "-", Delimiter);
        }
    }
}
