/*
 * Plays a staggered reveal of star objects and separately sets a row of toggle displays.
 * AnimateFromTo stores a 1-based star range and starts a coroutine that restarts each star's
 * Animator, activates it, then waits before the next. OnEnable hides every animated star first, so
 * each reveal starts from a blank row.
 */
using System.Collections;
using Assets.Scripts.Core.Graphic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Graphic
{
    public class AnimatedStarsDisplay : MonoBehaviour
    {
        public ToggleDisplays[] ToggleDisplays;
        public GameObject[] AnimatedObjects;
        public float AnimationDelay;

        private int _lastAnimatedStar;
        private int _currentAnimatedStar;

        private void OnEnable()
        {
            DisableAnimatedStars();
        }

        private IEnumerator AnimationCoroutine(float delay)
        {
            while (_currentAnimatedStar <= _lastAnimatedStar)
            {
                // Star numbers are 1-based, so star 1 maps to AnimatedObjects[0]. A range past the
                // array ends early: to=5 with 3 objects stops after the third.
                int index = _currentAnimatedStar - 1;
                if(index >= AnimatedObjects.Length)
                    yield break;

                AnimatedObjects[index].GetComponent<Animator>().SetTrigger("Restart");
                AnimatedObjects[index].SetActive(true);
                _currentAnimatedStar++;
                // A realtime wait keeps the stagger running even when Time.timeScale is zero.
                yield return new WaitForSecondsRealtime(delay);
            }

        }

        private void DisableAnimatedStars()
        {
            for (int i = 0; i < AnimatedObjects.Length; i++)
            {
                AnimatedObjects[i].SetActive(false);
            }
        }

        public virtual void SetContinuousToggledState(int numOfToggledDisplays)
        {
            if (ToggleDisplays != null)
            {
                for (int i = 0; i < ToggleDisplays.Length; i++)
                {
                    if (ToggleDisplays[i] != null)
                        ToggleDisplays[i].SetState(i < numOfToggledDisplays);
                }
            }
        }

        public void AnimateFromTo(int from, int to)
        {
            AnimateFromTo(from, to, AnimationDelay);
        }

        public void AnimateFromTo(int from, int to, float delay)
        {
            // Clamping to at least 1 keeps the index from going negative, so from=0 starts at the
            // first star; if to is below from, the coroutine shows nothing.
            _currentAnimatedStar = Mathf.Max(from, 1);
            _lastAnimatedStar = to;
            StartCoroutine(AnimationCoroutine(delay));
        }
    }
}
