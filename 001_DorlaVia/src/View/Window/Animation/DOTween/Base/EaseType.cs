/*
 * Chooses whether easing comes from a curve or a DoTween ease.
 */
namespace DorlaVia.View.Window.Animation.DOTween.Base
{
    public enum EaseType
    {
        Curve,
        DoTweenEase
    }
}
