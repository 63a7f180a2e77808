/*
 * Plays a damage popup: showing the value restarts the object, and EndAnimation hides it again.
 */
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic.Player
{
    public class DamageAnimDisplay : MonoBehaviour
    {
        public TextMeshProUGUI Damage;
        public Animator anim;

        /// <summary>
        /// Switching the object off and on again resets its Animator, so the popup replays even
        /// while a previous popup is still showing. Damage 5 shows "-5".
        /// </summary>
        public void ShowDamage(int damage)
        {
            gameObject.SetActive(false);
            gameObject.SetActive(true);
            Damage.text = "-" + damage;
        }

        public void EndAnimation()
        {
            gameObject.SetActive(false);
        }
    }
}
