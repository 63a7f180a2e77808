/*
 * Shows a number or text on a label and optionally fires an animator trigger, so effect popups can
 * replay on every update.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Player
{
    public class ValueAnimDisplay : MonoBehaviour
    {
        public TextMeshProUGUI Damage;
        public Animator Anim;

        /// <summary>
        /// Text placed before the number, so prefix "+" with value 4 shows "+4".
        /// </summary>
        public string prefix = string.Empty;
        public string Trigger = string.Empty;

        /// <summary>
        /// The trigger fires only when an Animator is assigned and a trigger name is set. Otherwise
        /// only the text changes.
        /// </summary>
        public void ShowValue(int damage)
        {
            Damage.text = prefix + damage;
            if (Anim && Trigger != string.Empty)
            {
                Anim.SetTrigger(Trigger);
            }
        }

        public void ShowText(string text)
        {
            Damage.text = text;
            if (Anim && Trigger != string.Empty)
            {
                Anim.SetTrigger(Trigger);
            }
        }
    }
}
