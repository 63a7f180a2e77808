using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.DorlaVia.External.DOTween.LorvitorExtensions
{
    /// <summary>
    /// Extra transform tweens on top of DOTween's own shortcuts.
    /// </summary>
    public static class TransformTweenExtensions
    {
        /// <summary>
        /// Moves the transform from where it is when the tween starts to the target's position plus
        /// targetOffset along a parabola: the path bends sideways (perpendicular to the straight line
        /// and to planeNormal) by up to amplitude at its middle; a negative amplitude bends to the
        /// other side. The end follows the target if it moves meanwhile.
        /// </summary>
        public static Tweener DOMoveParabola(this Transform transform, Transform target, Vector3 targetOffset, Vector3 planeNormal, float amplitude, float duration)
        {
            Vector3 start = Vector3.zero;
            return global::DG.Tweening.DOTween.To(
                () =>
                {
                    start = transform.position;
                    return 0f;
                },
                share =>
                {
                    Vector3 end = target.position + targetOffset;
                    Vector3 side = Vector3.Cross(end - start, planeNormal).normalized;
                    // 4 * s * (1 - s) is 0 at both ends and 1 in the middle.
                    transform.position = Vector3.LerpUnclamped(start, end, share) + side * (amplitude * 4f * share * (1f - share));
                },
                1f, duration);
        }
    }
}
