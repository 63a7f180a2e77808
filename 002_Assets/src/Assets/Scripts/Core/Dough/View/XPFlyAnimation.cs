/*
 * Moves an XP label from one point to another in a straight line. Initialize sets the text, the
 * end points and the callback, and starts the motion. Each Update then advances the motion until
 * it ends, calls back once and destroys the object. Until Initialize is called, Update does
 * nothing.
 */
using System;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Core.Dough.View
{
    /// <summary>
    /// Gained XP flying from where it was earned to the level badge. It shows "+amount", moves
    /// there over Duration seconds, calls back and removes itself.
    /// </summary>
    public class XPFlyAnimation : MonoBehaviour
    {
        public TextMeshProUGUI AmountText;
        public float Duration = 1f;

        private Vector3 _from;
        private Vector3 _to;
        private float _elapsed;
        private Action _onFinished;
        private bool _running;

        public void Initialize(int amount, Vector3 from, Vector3 to, Action onFinished)
        {
            if (AmountText != null)
            {
                AmountText.text = "+" + amount;
            }

            _from = from;
            _to = to;
            _elapsed = 0f;
            _onFinished = onFinished;
            _running = true;
            transform.position = from;
        }

        private void Update()
        {
            if (!_running)
            {
                return;
            }

            _elapsed += Time.deltaTime;
            // Example: with Duration 1 and 0.25 s elapsed, t is 0.25, a quarter of the way. A
            // Duration of 0 or less lands on the first frame.
            float t = Duration > 0f ? Mathf.Clamp01(_elapsed / Duration) : 1f;
            transform.position = Vector3.Lerp(_from, _to, t);

            if (t >= 1f)
            {
                _running = false;
                if (_onFinished != null)
                {
                    _onFinished();
                }
                Destroy(gameObject);
            }
        }
    }
}
