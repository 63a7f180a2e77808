/*
 * Shows and hides a screen root through its CanvasGroup and GraphicRaycaster instead of
 * deactivating the object. Shown means fully opaque, interactable and receiving raycasts; hidden
 * means transparent and ignoring input. Both components are fetched or added in Awake before the
 * base Awake runs, and that base Awake may auto-link to the screen controller.
 */
using DorlaVia.ExtensionMethods;
using DorlaVia.View.Behaviour;
using UnityEngine;
using UnityEngine.UI;

namespace DorlaVia.View.Screen.Behaviour
{
    [RequireComponent(typeof(CanvasGroup))]
    public class ScreenRootCanvasBehaviour : ScreenRootParentBehaviour
    {
        private CanvasGroup _canvasGroup;

        private GraphicRaycaster _graphicRaycaster;

        protected override void Awake()
        {
            _canvasGroup = this.GetOrAddComponent<CanvasGroup>();
            // The canvas starts visible whatever alpha the CanvasGroup was authored with.
            _canvasGroup.alpha = 1f;
            _graphicRaycaster = this.GetOrAddComponent<GraphicRaycaster>();

            base.Awake();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _canvasGroup = null;
            _graphicRaycaster = null;
        }

        public override void OnShowView(BaseParentViewBehaviour parentView)
        {
            // The base parent show runs first; after that, this canvas is made visible and
            // interactive.
            base.OnShowView(parentView);

            _canvasGroup.alpha = 1f;
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;

            if (_graphicRaycaster != null)
            {
                _graphicRaycaster.enabled = true;
            }
        }

        public override void OnHideView(BaseParentViewBehaviour parentView)
        {
            base.OnHideView(parentView);

            _canvasGroup.alpha = 0f;
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;

            if (_graphicRaycaster != null)
            {
                _graphicRaycaster.enabled = false;
            }
        }
    }
}
