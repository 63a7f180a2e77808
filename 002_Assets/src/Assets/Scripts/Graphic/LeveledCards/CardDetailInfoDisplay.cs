using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic.LeveledCards
{
    /// <summary>
    /// One number of a card (health, attack, stun…). An animated change counts from the shown
    /// value to the new one.
    /// </summary>
    public class CardDetailInfoDisplay : MonoBehaviour
    {
        public TextMeshProUGUI Text;
        public float CountDuration = 0.3f;

        private int _value;
        private Tween _countTween;

        public void Set(int value, bool animate)
        {
            if (_countTween != null)
            {
                _countTween.Kill();
                _countTween = null;
            }

            if (animate && value != _value)
            {
                float shown = _value;
                _countTween = DOTween.To(() => shown, x =>
                {
                    shown = x;
                    Text.text = Mathf.RoundToInt(x).ToString();
                }, value, CountDuration);
            }
            else
            {
                Text.text = value.ToString();
            }

            _value = value;
        }
    }
}
