/*
 * Pop-up that shows a stat change as an icon and a signed number, then lets the Animator play the
 * increase or decrease animation. ChangeDamage and ChangeArmor write to the positive or negative
 * text and icon according to the sign, then set EffectType. The EffectType setter passes the type
 * to the Animator as an integer and fires its trigger. A zero difference changes nothing and plays
 * no animation.
 */
using Assets.Scripts.Objects.SpecialAbility.Actions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.HUD
{
    public class AbilityEffectPopUp : MonoBehaviour
    {
        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private TextMeshProUGUI _positiveNumber;
        [SerializeField]
        private Image _positiveIcon;
        [SerializeField]
        private TextMeshProUGUI _negativeNumber;
        [SerializeField]
        private Image _negativeIcon;
        [SerializeField]
        private Sprite _attackIcon;
        [SerializeField]
        private Sprite _defenseIcon;

        private AbilityEffectType _effectType;
        /// <summary>
        /// Parameter hashes are computed once per instance, so each set avoids a string lookup.
        /// </summary>
        private readonly int _animatorHashType = Animator.StringToHash("Type");
        private readonly int _animatorHashTrigger = Animator.StringToHash("Trigger");

        public AbilityEffectType EffectType
        {
            get { return _effectType; }
            // The type parameter is set before the trigger so the transition it fires sees the new
            // type; any assignment replays the animation, even if the value is unchanged.
            set
            {
                _effectType = value;
                if (_animator != null)
                {
                    _animator.SetInteger(_animatorHashType, (int)value);
                    _animator.SetTrigger(_animatorHashTrigger);
                }
            }
        }

        public void ChangeDamage(int diff)
        {
            if (diff > 0)
            {
                _positiveNumber.text = "+" + diff;
                _positiveIcon.sprite = _attackIcon;
                EffectType = AbilityEffectType.StatIncrease;
            }
            else if (diff < 0)
            {
                _negativeIcon.sprite = _attackIcon;
                // A negative int already prints its minus sign, so only positive values get a "+"
                // prefix: 5 shows "+5" and -5 shows "-5".
                _negativeNumber.text = diff.ToString();
                EffectType = AbilityEffectType.StatDecrease;
            }
        }

        public void ChangeArmor(int diff)
        {
            if (diff > 0)
            {
                // Armor is shown as a percentage: 10 becomes "+10%" and -10 becomes "-10%".
                _positiveNumber.text = "+" + diff + "%";
                _positiveIcon.sprite = _defenseIcon;
                EffectType = AbilityEffectType.StatIncrease;
            }
            else if (diff < 0)
            {
                _negativeNumber.text = diff + "%";
                _negativeIcon.sprite = _defenseIcon;
                EffectType = AbilityEffectType.StatDecrease;
            }
        }
    }
}
