/*
 * Configurable tween asset whose subclasses supply a pair of state snappers and a tween toward the
 * end state. SetupAnimation snaps the target to its start, derives duration and delay from the
 * Duration pair, builds the subclass tween and applies either an Ease or a custom curve. Animate
 * plays that tween forward, while AnimateBack jumps it to its end and plays it in reverse.
 */
using DG.Tweening;
using UnityEngine;
using DorlaVia.DataStructures.MinMax;
using DorlaVia.EditorUtils.EditorAttributes;
using DorlaVia.Utils;

namespace DorlaVia.View.Window.Animation.DOTween
{
    public abstract class ADOTweenAnimation : ScriptableObject
    {
        [Header("Easing")]
        public EaseType OpenEaseType;

        [ConditionalHide("OpenEaseType", (int) EaseType.Ease, true)]
        public Ease OpenEase = Ease.OutQuad;

        [ConditionalHide("OpenEaseType", (int) EaseType.Curve, true)]
        public AnimationCurve OpenCurve;

        [Header("Duration")]
        [MinMax(0, 10)]
        public MinMaxPair Duration = new MinMaxPair(0.0f, 1.0f);

        public float ReverseDelay = 0.0f;

        public virtual Tweener Animate(GameObject target, TweenCallback onCompleteCallback, float timeScale = 1.0f)
        {
            Tweener animation = SetupAnimation(target, timeScale);

            if (onCompleteCallback != null)
            {
                animation.OnComplete(onCompleteCallback);
            }

            return animation;
        }

        public virtual Tweener AnimateBack(GameObject target, TweenCallback onCompleteCallback, float timeScale = 1.0f)
        {
            Tweener animation = SetupAnimation(target, timeScale);

            // Tweening backwards by manually calling Complete,
            // see: http://dotween.demigiant.com/documentation.php#reverse-tween
            animation.SetAutoKill(false);
            // Auto-kill is off so Complete can jump to the end without killing the tween, keeping
            // it available to play in reverse. It is turned back on afterwards so the tween is
            // released once the reverse run ends.
            animation.Complete();

            if (onCompleteCallback != null)
            {
                // OnRewind fires when the backward run reaches the start, which is where this
                // reverse animation finishes.
                animation = animation.OnRewind(onCompleteCallback);
            }

            // With a delay, the tween is marked backwards and waits ReverseDelay before running
            // instead of playing backwards at once.
            if (ReverseDelay != 0.0f)
            {
                animation.isBackwards = true;
                animation.SetDelay(ReverseDelay);
            }
            else
            {
                animation.PlayBackwards();
            }
            animation.SetAutoKill(true);

            return animation;
        }

        public virtual Tweener SetupAnimation(GameObject target, float timeScale = 1.0f)
        {
            SetToStartState(target);

            float duration;

            // A Min of zero or less means no delay and Max is the duration. Otherwise Min becomes
            // the delay, applied below. For example, Min 0, Max 1 and timeScale 2 give a 2 second
            // tween.
            if(Duration.Min <= 0.0f)
            {
                duration = Duration.Max;
            }
            else
            {
                duration = Mathf.Max(0.0f, Duration.Length());
            }

            Tweener animation = Animate(target, duration * timeScale);

            if (OpenEaseType == EaseType.Curve)
            {
                animation.SetEase(OpenCurve);
            }
            else
            {
                animation.SetEase(OpenEase);
            }

            if (Duration.Min > 0.0f)
            {
                animation.SetDelay(Duration.Min * timeScale);
            }

            return animation;
        }

        protected abstract Tweener Animate(GameObject target, float duration);

        public abstract void SetToStartState(GameObject target);

        public abstract void SetToEndState(GameObject target);
    }
}
