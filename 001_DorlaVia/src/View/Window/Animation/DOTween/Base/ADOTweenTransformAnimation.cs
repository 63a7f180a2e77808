/*
 * Shares Vector3 start and end states among transform tweens; by default they run from one to
 * zero.
 */
using UnityEngine;

namespace DorlaVia.View.Window.Animation.DOTween.Base
{
    public abstract class ADOTweenTransformAnimation : ADOTweenAnimation
    {
        [Header("States")]
        public Vector3 StartState = new Vector3(1f, 1f, 1f);
        public Vector3 EndState = new Vector3(0f, 0f, 0f);
    }
}
