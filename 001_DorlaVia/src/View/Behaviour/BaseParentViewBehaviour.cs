using System.Collections.Generic;
using UnityEngine;

namespace DorlaVia.View.Behaviour
{
    /// <summary>
    /// A view that other view behaviours link to. Showing or hiding it passes the show or hide on
    /// to every linked behaviour, in the order they were linked.
    /// </summary>
    public class BaseParentViewBehaviour : ABaseViewBehaviour, IParentViewBehaviour
    {
        /// <summary>
        /// Behaviours set to Manual linking that this parent links itself in Awake.
        /// </summary>
        [SerializeField]
        private List<ABaseViewBehaviour> _manualChildViewBehaviours = new List<ABaseViewBehaviour>();

        private readonly List<ABaseViewBehaviour> _linkedViewBehaviours = new List<ABaseViewBehaviour>();

        public List<ABaseViewBehaviour> ManualChildViewBehaviours
        {
            get { return _manualChildViewBehaviours; }
            set { _manualChildViewBehaviours = value; }
        }

        /// <summary>
        /// A view counts as visible until it is first hidden, as a freshly loaded object is drawn.
        /// </summary>
        public bool IsVisible
        {
            get { return CurrentShowState != ShowState.Hidden; }
        }

        protected virtual void Awake()
        {
            if (_manualChildViewBehaviours != null)
            {
                for (int i = 0; i < _manualChildViewBehaviours.Count; i++)
                {
                    LinkViewBehavior(_manualChildViewBehaviours[i]);
                }
            }
        }

        /// <summary>
        /// A behaviour linked to a view that is already shown is shown at once; otherwise it waits
        /// for the next show of this view.
        /// </summary>
        public bool LinkViewBehavior(ABaseViewBehaviour viewBehaviour)
        {
            if (viewBehaviour == null || viewBehaviour == this || _linkedViewBehaviours.Contains(viewBehaviour))
            {
                return false;
            }

            _linkedViewBehaviours.Add(viewBehaviour);
            viewBehaviour.ParentViewBehaviour = this;

            if (CurrentShowState == ShowState.Shown)
            {
                viewBehaviour.OnShowView(this);
            }

            return true;
        }

        public bool UnlinkViewBehavior(ABaseViewBehaviour viewBehaviour)
        {
            if (viewBehaviour == null || !_linkedViewBehaviours.Remove(viewBehaviour))
            {
                return false;
            }

            if (viewBehaviour.ParentViewBehaviour == this)
            {
                viewBehaviour.ParentViewBehaviour = null;
            }

            return true;
        }

        public bool IsViewBehaviorLinked(ABaseViewBehaviour viewBehaviour)
        {
            return _linkedViewBehaviours.Contains(viewBehaviour);
        }

        /// <summary>
        /// The count is read on every pass, so a behaviour linked while the show runs is shown too.
        /// </summary>
        public override void OnShowView(BaseParentViewBehaviour parentView)
        {
            CurrentShowState = ShowState.Showing;

            for (int i = 0; i < _linkedViewBehaviours.Count; i++)
            {
                _linkedViewBehaviours[i].OnShowView(this);
            }

            base.OnShowView(parentView);
        }

        public override void OnHideView(BaseParentViewBehaviour parentView)
        {
            CurrentShowState = ShowState.Hiding;

            for (int i = 0; i < _linkedViewBehaviours.Count; i++)
            {
                _linkedViewBehaviours[i].OnHideView(this);
            }

            base.OnHideView(parentView);
        }

        /// <summary>
        /// The linked behaviours are let go, so none of them points at a destroyed parent.
        /// </summary>
        protected override void OnDestroy()
        {
            for (int i = 0; i < _linkedViewBehaviours.Count; i++)
            {
                if (_linkedViewBehaviours[i] != null && _linkedViewBehaviours[i].ParentViewBehaviour == this)
                {
                    _linkedViewBehaviours[i].ParentViewBehaviour = null;
                }
            }
            _linkedViewBehaviours.Clear();

            base.OnDestroy();
        }
    }
}
