/*
 * Ties a TextMeshPro UGUI text component's enabled flag to the view's visibility. Showing the view
 * enables the text and hiding it disables the text, each before deferring to the base behaviour.
 */
using TMPro;
using UnityEngine;

namespace DorlaVia.View.Behaviour
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class ViewTmpUGUIBehaviour : AViewBehaviour
    {
        private TextMeshProUGUI _textMeshProUgui;

        protected override void Awake()
        {
            // Cached before base.Awake, so the reference is already set whatever the base setup
            // does.
            _textMeshProUgui = GetComponent<TextMeshProUGUI>();
            base.Awake();
        }

        protected override void OnDestroy()
        {
            _textMeshProUgui = null;
            base.OnDestroy();
        }

        public override void OnShowView(BaseParentViewBehaviour viewBehaviour)
        {
            // Re-fetched when null, for example if show is called before Awake or after OnDestroy
            // cleared the cache.
            if (_textMeshProUgui == null)
            {
                _textMeshProUgui = GetComponent<TextMeshProUGUI>();
            }
            _textMeshProUgui.enabled = true;
            base.OnShowView(viewBehaviour);
        }

        public override void OnHideView(BaseParentViewBehaviour viewBehaviour)
        {
            if (_textMeshProUgui == null)
            {
                _textMeshProUgui = GetComponent<TextMeshProUGUI>();
            }
            // Only the text component is disabled, so the GameObject stays active.
            _textMeshProUgui.enabled = false;
            base.OnHideView(viewBehaviour);
        }
    }
}
