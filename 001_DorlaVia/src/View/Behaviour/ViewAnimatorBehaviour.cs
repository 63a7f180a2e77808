using UnityEngine;

namespace DorlaVia.View.Behaviour
{
    /// <summary>
    /// Runs the Animator on this object only while the view is shown.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class ViewAnimatorBehaviour : AViewBehaviour
    {
        private Animator _animator;

        protected override void Awake()
        {
            _animator = GetComponent<Animator>();

            base.Awake();
        }

        protected override void OnDestroy()
        {
            _animator = null;

            base.OnDestroy();
        }

        /// <summary>
        /// The Animator is fetched again if the cache is empty, which covers calls before Awake
        /// and after OnDestroy.
        /// </summary>
        public override void OnShowView(BaseParentViewBehaviour viewBehaviour)
        {
            if (_animator == null)
            {
                _animator = GetComponent<Animator>();
            }

            _animator.enabled = true;
            base.OnShowView(viewBehaviour);
        }

        public override void OnHideView(BaseParentViewBehaviour viewBehaviour)
        {
            if (_animator == null)
            {
                _animator = GetComponent<Animator>();
            }

            _animator.enabled = false;
            base.OnHideView(viewBehaviour);
        }
    }
}
