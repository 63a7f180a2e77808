/*
 * Curve or DOTween ease; Ease is an alias that shares DoTweenEase's value.
 */
namespace DorlaVia.View.Window.Animation.DOTween
{
    public enum EaseType { Curve, DoTweenEase, Ease = DoTweenEase }
}
