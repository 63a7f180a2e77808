/*
 * Keeps a screen root's object active but toggles a chosen list of MonoBehaviours. Each entry in
 * MonoBehavioursToDisable is disabled when the view hides and enabled when it shows, after the
 * base handling.
 */
using DorlaVia.View.Behaviour;
using UnityEngine;

namespace DorlaVia.View.Screen.Behaviour
{
    public class ScreenRootDisableBehaviour : ScreenRootBehaviour
    {
        /// <summary>
        /// Showing re-enables every entry, including any that were already disabled before the
        /// hide.
        /// </summary>
        public MonoBehaviour[] MonoBehavioursToDisable;
        
        public override void OnHideView(BaseParentViewBehaviour parentView)
        {
            base.OnHideView(parentView);

            for (var i = 0; i < MonoBehavioursToDisable.Length; i++)
            {
                var monoBehaviour = MonoBehavioursToDisable[i];
                monoBehaviour.enabled = false;
            }
        }

        public override void OnShowView(BaseParentViewBehaviour parentView)
        {
            base.OnShowView(parentView);

            for (var i = 0; i < MonoBehavioursToDisable.Length; i++)
            {
                var monoBehaviour = MonoBehavioursToDisable[i];
                monoBehaviour.enabled = true;
            }
        }
    }
}
