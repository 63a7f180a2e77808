/*
 * Fades a CanvasGroup's alpha as a window animation asset. The set-state methods snap alpha to
 * StartAlpha or EndAlpha, and Animate returns a DOFade tween toward EndAlpha that the base class
 * times, eases and reverses.
 */
using DG.Tweening;
using UnityEngine;
using DorlaVia.View.Window.Animation.DOTween;

[CreateAssetMenu(fileName = "DOTweenCanvasGroupAnimation", menuName = "DorlaVia/Window/Animation/CanvasGroup")]
public class DOTweenCanvasGroupAnimation : ADOTweenAnimation
{
    [Header("States")]
    public float StartAlpha = 0;
    public float EndAlpha = 1;

    public override void SetToStartState(GameObject target)
    {
        target.GetComponent<CanvasGroup>().alpha = StartAlpha;
    }

    public override void SetToEndState(GameObject target)
    {
        target.GetComponent<CanvasGroup>().alpha = EndAlpha;
    }

    protected override Tweener Animate(GameObject target, float duration)
    {
        // The fade starts from the current alpha, so it relies on SetupAnimation having applied
        // StartAlpha first.
        return DG.Tweening.ShortcutExtensions46.DOFade(target.GetComponent<CanvasGroup>(), EndAlpha, duration);
    }
}
