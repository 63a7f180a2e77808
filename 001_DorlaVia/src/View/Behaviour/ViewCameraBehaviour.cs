/*
 * Turns the required Camera on when its screen view is shown and off when it is hidden. As a
 * screen root behaviour, it can link itself to the scene's screen controller in Awake. The camera
 * is cached before that base Awake runs.
 */
using DorlaVia.View.Screen.Behaviour;
using UnityEngine;

namespace DorlaVia.View.Behaviour
{
    [RequireComponent(typeof(Camera))]
    public class ViewCameraBehaviour : ScreenRootBehaviour
    {
        private Camera _camera;

        internal override void Awake()
        {
            _camera = GetComponent<Camera>();

            base.Awake();
        }

        protected override void OnDestroy()
        {
            _camera = null;

            base.OnDestroy();
        }

        public override void OnShowView(BaseParentViewBehaviour viewBehaviour)
        {
            base.OnShowView(viewBehaviour);

            // Show can arrive before Awake has cached the camera, so the component is fetched here
            // on demand.
            if (_camera == null)
            {
                _camera = GetComponent<Camera>();
            }

            _camera.enabled = true;
        }

        public override void OnHideView(BaseParentViewBehaviour viewBehaviour)
        {
            base.OnHideView(viewBehaviour);

            if (_camera == null)
            {
                _camera = GetComponent<Camera>();
            }

            _camera.enabled = false;
        }
    }
}
