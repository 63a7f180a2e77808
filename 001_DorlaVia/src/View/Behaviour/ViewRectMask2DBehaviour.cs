/*
 * Enables the required RectMask2D while its view is shown and disables it while hidden, so
 * clipping applies only to a visible view. The mask is cached in Awake and looked up again when
 * show or hide finds it null.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorlaVia.View.Behaviour
{
    [RequireComponent(typeof(RectMask2D))]
    public class ViewRectMask2DBehaviour : AViewBehaviour
    {
        private RectMask2D _rectMask2D;

        protected override void Awake()
        {
            _rectMask2D = GetComponent<RectMask2D>();

            base.Awake();
        }

        protected override void OnDestroy()
        {
            _rectMask2D = null;

            base.OnDestroy();
        }

        public override void OnShowView(BaseParentViewBehaviour viewBehaviour)
        {
            // Null when show is called before Awake has cached the component.
            if (_rectMask2D == null)
            {
                _rectMask2D = GetComponent<RectMask2D>();
            }

            _rectMask2D.enabled = true;
            base.OnShowView(viewBehaviour);
        }

        public override void OnHideView(BaseParentViewBehaviour viewBehaviour)
        {
            if (_rectMask2D == null)
            {
                _rectMask2D = GetComponent<RectMask2D>();
            }

            _rectMask2D.enabled = false;
            base.OnHideView(viewBehaviour);
        }
    }
}
