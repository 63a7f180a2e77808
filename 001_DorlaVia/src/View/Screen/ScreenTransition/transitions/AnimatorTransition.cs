/*
 * Transition that activates the Animator's GameObject and then waits frame by frame until
 * OnAnimationEnded clears the _animating flag.
 */
using DorlaVia.View.Screen.ScreenTransition.transitions.Cube;
using UnityEngine;

namespace DorlaVia.View.Screen.ScreenTransition.transitions
{
    public class AnimatorTransition : AScreenTransition
    {
        public Animator Animator;

        private bool _animating = false;

        public virtual void OnAnimationEnded()
        {
            _animating = false;
        }

        public override System.Collections.IEnumerator StartTransition(TransitionParams transitionParams = null)
        {
            _animating = true;
            StartAnimation(transitionParams);

            // Within this method nothing clears the flag, so the loop ends only when
            // OnAnimationEnded is called from outside it.
            while (_animating)
            {
                yield return null;
            }

            OnAnimationEnded();
        }

        protected virtual void StartAnimation(TransitionParams transitionParams)
        {
            Animator.gameObject.SetActive(true);
        }
    }
}
