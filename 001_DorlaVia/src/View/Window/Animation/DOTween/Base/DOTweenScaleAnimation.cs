/*
 * Scales the target's local scale from StartState to EndState. With the inherited defaults it
 * snaps to full size and shrinks to zero.
 */
using DG.Tweening;
using UnityEngine;

namespace DorlaVia.View.Window.Animation.DOTween.Base
{
    [CreateAssetMenu(fileName = "DOTweenScaleAnimation", menuName = "DorlaVia/Window/Animation/Scale")]
    public class DOTweenScaleAnimation : ADOTweenTransformAnimation
    {
        public override void SetToStartState(GameObject target)
        {
            target.transform.localScale = StartState;
        }

        public override void SetToEndState(GameObject target)
        {
            target.transform.localScale = EndState;
        }

        protected override Tweener Animate(GameObject target, float duration)
        {
            return DG.Tweening.ShortcutExtensions.DOScale(target.transform, EndState, duration);
        }
    }
}
