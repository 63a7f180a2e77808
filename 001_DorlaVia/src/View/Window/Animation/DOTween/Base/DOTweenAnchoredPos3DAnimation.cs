/*
 * Tweens a RectTransform's 3D anchored position from StartState to EndState. The target must carry
 * a RectTransform. If it does not, both snappers do nothing and Animate returns null instead of a
 * tween.
 */
using DG.Tweening;
using UnityEngine;
using DorlaVia.View.Window.Animation.DOTween.Base;

namespace DorlaVia.View.Window.Animation.DOTween.Base
{
    [CreateAssetMenu(fileName = "DOTweenAnchoredPos3DAnimation", menuName = "DorlaVia/Window/Animation/AnchoredPos3D")]
    public class DOTweenAnchoredPos3DAnimation : ADOTweenTransformAnimation
    {
        public override void SetToStartState(GameObject target)
        {
            // The as-cast yields null for a plain Transform, which is how non-UI targets are
            // filtered out.
            RectTransform trans = target.transform as RectTransform;
            if (trans != null)
            {
                trans.anchoredPosition3D = StartState;
            }
        }

        public override void SetToEndState(GameObject target)
        {
            RectTransform trans = target.transform as RectTransform;
            if(trans != null)
            {
                trans.anchoredPosition3D = EndState;
            }
        }

        protected override Tweener Animate(GameObject target, float duration)
        {
            RectTransform trans = (target.transform as RectTransform);
            if(trans != null)
            {
                return DG.Tweening.ShortcutExtensions46.DOAnchorPos3D(trans, EndState, duration);
            }
            return null;
        }
    }
}
