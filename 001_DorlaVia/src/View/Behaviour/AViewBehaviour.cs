using UnityEngine;

namespace DorlaVia.View.Behaviour
{
    /// <summary>
    /// A part of a view that links itself in Awake to a parent view above it in the hierarchy
    /// (unless set to Manual linking), and is then shown and hidden together with that parent.
    /// </summary>
    public abstract class AViewBehaviour : ABaseViewBehaviour, IViewBehaviour
    {
        [SerializeField]
        private ViewBehaviourLinkType _linkType;
        public ViewBehaviourLinkType LinkType
        {
            get { return _linkType; }
            set { _linkType = value; }
        }

        [SerializeField]
        private ViewBehaviourParentType _parentType;
        public ViewBehaviourParentType ParentType
        {
            get { return _parentType; }
            set { _parentType = value; }
        }

        protected virtual void Awake()
        {
            if (LinkType == ViewBehaviourLinkType.Dynamic)
            {
                FindAndLinkToParentView();
            }
        }

        /// <summary>
        /// Immediate links to the nearest parent view, this object included. Root links to the
        /// nearest root parent, or to the topmost parent view when there is none. Returns false
        /// and logs a warning when no parent view is found; the behaviour is then shown on its own.
        /// </summary>
        internal bool FindAndLinkToParentView()
        {
            var parents = GetComponentsInParent<BaseParentViewBehaviour>(true);
            if (parents.Length == 0)
            {
                Debug.LogWarningFormat("[AViewBehaviour] '{0}' has no parent view behaviour to link to.", name);
                OnShowView(null);
                return false;
            }

            var parent = parents[0];
            if (ParentType == ViewBehaviourParentType.Root)
            {
                parent = parents[parents.Length - 1];
                for (int i = 0; i < parents.Length; i++)
                {
                    if (parents[i] is IRootParentBehaviour)
                    {
                        parent = parents[i];
                        break;
                    }
                }
            }

            return parent.LinkViewBehavior(this);
        }
    }
}
