/*
 * Moves the target's local position from StartState to EndState. The false argument to DOLocalMove
 * turns off snapping to whole units.
 */
using DG.Tweening;
using UnityEngine;

namespace DorlaVia.View.Window.Animation.DOTween.Base
{
    [CreateAssetMenu(fileName = "DOTweenTranslateAnimation", menuName = "DorlaVia/Window/Animation/Translate")]
    public class DOTweenTranslateAnimation : ADOTweenTransformAnimation
    {
        public override void SetToStartState(GameObject target)
        {
            target.transform.localPosition = StartState;
        }

        public override void SetToEndState(GameObject target)
        {
            target.transform.localPosition = EndState;
        }

        protected override Tweener Animate(GameObject target, float duration)
        {
            return DG.Tweening.ShortcutExtensions.DOLocalMove(target.transform, EndState, duration, false);
        }
    }
}
