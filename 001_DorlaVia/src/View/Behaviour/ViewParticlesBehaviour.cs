/*
 * Enables the required UIParticleSystem while its view is shown and disables it while hidden. The
 * component is cached in Awake and fetched again if show or hide finds it null. It is toggled
 * before the base show or hide handling runs, the reverse of the camera behaviour, which calls the
 * base first.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace DorlaVia.View.Behaviour
{
    [RequireComponent(typeof(UIParticleSystem))]
    public class ViewParticlesBehaviour : AViewBehaviour
    {
        private UIParticleSystem _uiParticleSystem;

        protected override void Awake()
        {
           _uiParticleSystem = GetComponent<UIParticleSystem>();

            base.Awake();
        }

        protected override void OnDestroy()
        {
            _uiParticleSystem = null;

            base.OnDestroy();
        }

        public override void OnShowView(BaseParentViewBehaviour viewBehaviour)
        {
            if (_uiParticleSystem == null)
            {
                _uiParticleSystem = GetComponent<UIParticleSystem>();
            }

            // Toggling before base.OnShowView means the particles are already enabled when the
            // base handling runs.
            _uiParticleSystem.enabled = true;
            base.OnShowView(viewBehaviour);
        }

        public override void OnHideView(BaseParentViewBehaviour viewBehaviour)
        {
            if (_uiParticleSystem == null)
            {
                _uiParticleSystem = GetComponent<UIParticleSystem>();
            }

            _uiParticleSystem.enabled = false;
            base.OnHideView(viewBehaviour);
        }
    }
}
