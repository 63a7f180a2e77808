/*
 * Rotates the target's local rotation, treating StartState and EndState as Euler angles in
 * degrees. RotateMode is passed to DOLocalRotate to choose how the angles are interpolated.
 */
using DG.Tweening;
using UnityEngine;

namespace DorlaVia.View.Window.Animation.DOTween.Base
{
    [CreateAssetMenu(fileName = "DOTweenRotateAnimation", menuName = "DorlaVia/Window/Animation/Rotate")]
    public class DOTweenRotateAnimation : ADOTweenTransformAnimation
    {
        [Space(10)]
        public RotateMode RotateMode;

        public override void SetToStartState(GameObject target)
        {
            target.transform.localRotation = Quaternion.Euler(StartState);
        }

        public override void SetToEndState(GameObject target)
        {
            target.transform.localRotation = Quaternion.Euler(EndState);
        }

        protected override Tweener Animate(GameObject target, float duration)
        {
            return DG.Tweening.ShortcutExtensions.DOLocalRotate(target.transform, EndState, duration, RotateMode);
        }
    }
}
