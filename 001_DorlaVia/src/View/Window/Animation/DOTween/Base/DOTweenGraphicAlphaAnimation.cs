/*
 * Fades the alpha of a UI Graphic between StartAlpha and EndAlpha. Only the alpha channel changes
 * and the colour's RGB values are kept. The fade tween comes from DOFade on the same Graphic.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DorlaVia.View.Window.Animation.DOTween.Base
{
    [CreateAssetMenu(fileName = "DOTweenGraphicAlphaAnimation", menuName = "DorlaVia/Window/Animation/GraphicAlpha")]
    public class DOTweenGraphicAlphaAnimation : ADOTweenAnimation
    {
        [Header("States")]
        public float StartAlpha;
        public float EndAlpha = 1.0f;

        public override void SetToStartState(GameObject target)
        {
            Graphic graphic = target.GetComponent<Graphic>();
            // Color is a struct, so the copy is edited and written back; setting alpha on the
            // getter result alone would not change the Graphic.
            Color color = graphic.color;
            color.a = StartAlpha;
            target.GetComponent<Graphic>().color = color;
        }

        public override void SetToEndState(GameObject target)
        {
            Graphic graphic = target.GetComponent<Graphic>();
            Color color = graphic.color;
            color.a = EndAlpha;
            target.GetComponent<Graphic>().color = color;
        }

        protected override Tweener Animate(GameObject target, float duration)
        {
            return DG.Tweening.ShortcutExtensions46.DOFade(target.GetComponent<Graphic>(), EndAlpha, duration);
        }
    }
}
