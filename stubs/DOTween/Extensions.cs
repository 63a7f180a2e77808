// Stand-in for DOTween's settings, control and shortcut extensions (DG.Tweening): ease, delay,
// loops and callbacks; complete, kill and play backwards; the sequence builders; and the tweens of
// transforms, rect transforms, canvas groups and graphics that the code makes.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>Settings and callbacks of a tween, and the sequence builders; each returns the tween.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.EaseType = ease;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            t.EaseCurve = animCurve;
            return t;
        }

        /// <summary>Seconds to wait before the tween plays.</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.DelayLeft = delay;
            return t;
        }

        /// <summary>How many times the tween plays, restarting each time.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.Loops = loops;
            return t;
        }

        /// <summary>Whether the tween ends for good when it completes.</summary>
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.AutoKill = autoKillOnCompletion;
            return t;
        }

        /// <summary>Runs when the tween reaches its end.</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.OnCompleteCallback = action;
            return t;
        }

        /// <summary>Runs when the tween, played backwards, reaches its start.</summary>
        public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween
        {
            t.OnRewindCallback = action;
            return t;
        }

        /// <summary>Adds a tween at the end of the sequence.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            s.AddTween(t);
            return s;
        }

        /// <summary>Adds a callback at the end of the sequence.</summary>
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.AddCallback(callback);
            return s;
        }

        /// <summary>Adds a wait at the end of the sequence.</summary>
        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.AddInterval(interval);
            return s;
        }
    }

    /// <summary>Control of a running tween.</summary>
    public static class TweenExtensions
    {
        /// <summary>Sends the tween to its end (its start when it plays backwards) and runs the callback there.</summary>
        public static void Complete(this Tween t)
        {
            t.CompleteNow();
        }

        /// <summary>Ends the tween for good, completing it first when complete is true.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (complete) t.CompleteNow();
            t.Active = false;
        }

        /// <summary>Plays the tween towards its start.</summary>
        public static void PlayBackwards(this Tween t)
        {
            t.isBackwards = true;
            t.Playing = true;
        }
    }

    /// <summary>Tweens of transforms.</summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new ValueTweener<Vector3>(() => target.localScale, x => target.localScale = x, Vector3.LerpUnclamped, endValue, duration, target);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new ValueTweener<Vector3>(() => target.localPosition, x => target.localPosition = snapping ? Snap(x) : x, Vector3.LerpUnclamped, endValue, duration, target);
        }

        /// <summary>Rotates the local angles to endValue (or by endValue in the adding modes).</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var start = Quaternion.identity;
            var startAngles = Vector3.zero;
            return new ValueTweener<float>(
                () =>
                {
                    start = target.localRotation;
                    startAngles = target.localEulerAngles;
                    return 0f;
                },
                share =>
                {
                    switch (mode)
                    {
                        case RotateMode.Fast:
                            target.localRotation = Quaternion.Slerp(start, Quaternion.Euler(endValue), share);
                            break;
                        case RotateMode.FastBeyond360:
                            target.localEulerAngles = Vector3.LerpUnclamped(startAngles, endValue, share);
                            break;
                        case RotateMode.LocalAxisAdd:
                            target.localRotation = start * Quaternion.Euler(endValue * share);
                            break;
                        default:
                            target.localRotation = Quaternion.Euler(endValue * share) * start;
                            break;
                    }
                },
                Mathf.LerpUnclamped, 1f, duration, target);
        }

        private static Vector3 Snap(Vector3 v)
        {
            return new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
        }
    }

    /// <summary>Tweens of UI objects.</summary>
    public static class ShortcutExtensions46
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new ValueTweener<float>(() => target.alpha, x => target.alpha = x, Mathf.LerpUnclamped, endValue, duration, target);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return new ValueTweener<float>(
                () => target.color.a,
                x =>
                {
                    var c = target.color;
                    c.a = x;
                    target.color = c;
                },
                Mathf.LerpUnclamped, endValue, duration, target);
        }

        public static Tweener DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration)
        {
            return new ValueTweener<Vector3>(() => target.anchoredPosition3D, x => target.anchoredPosition3D = x, Vector3.LerpUnclamped, endValue, duration, target);
        }
    }
}
