/*
 * Shows and hides a screen root by activating and deactivating its whole GameObject once the base
 * parent handling has run.
 */
using DorlaVia.View.Behaviour;

namespace DorlaVia.View.Screen.Behaviour
{
    public class ScreenRootDeactivateBehaviour : ScreenRootParentBehaviour
    {
        public override void OnShowView(BaseParentViewBehaviour parentView)
        {
            base.OnShowView(parentView);
            gameObject.SetActive(true);
        }

        public override void OnHideView(BaseParentViewBehaviour parentView)
        {
            base.OnHideView(parentView);
            gameObject.SetActive(false);
        }
    }
}
