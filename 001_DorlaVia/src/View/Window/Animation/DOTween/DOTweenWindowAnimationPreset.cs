/*
 * Editor asset grouping animation assets into content, background and foreground arrays, so one
 * window look can be configured once and reused.
 */
using UnityEngine;
using DorlaVia.View.Window.Animation.DOTween;

namespace DorlaVia.View.Window.Animation.DOTween
{
    [CreateAssetMenu(fileName = "DOTweenWindowAnimationPreset", menuName = "DorlaVia/Window/Animation/Preset")]
    public class DOTweenWindowAnimationPreset : ScriptableObject
    {
        [Header("Animations for")]
        [Expandable]
        public ADOTweenAnimation[] Content;
        [Expandable]
        public ADOTweenAnimation[] Background;
        [Expandable]
        public ADOTweenAnimation[] Foreground;
    }
}
