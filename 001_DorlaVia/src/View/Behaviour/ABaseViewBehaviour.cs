using System.Collections.Generic;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace DorlaVia.View.Behaviour
{
    /// <summary>
    /// Dynamic links are made automatically; Manual links go through LinkViewBehavior.
    /// </summary>
    public enum ViewBehaviourLinkType { Dynamic, Manual, AUTO = Dynamic }
    public enum ViewBehaviourParentType { Immediate, Root }

    /// <summary>
    /// The order follows the show and hide cycle, with Undefined as the default value.
    /// </summary>
    internal enum ShowState { Undefined, Hidden, Showing, Shown, Hiding }

    public interface IViewBehaviour
    {
        ViewBehaviourLinkType LinkType { get; set; }
        ViewBehaviourParentType ParentType { get; set; }
    }

    public interface IParentViewBehaviour
    {
        // Behaviours added by AddChildViewBehaviour() (used for linking view behaviours manually)
        List<ABaseViewBehaviour> ManualChildViewBehaviours { get; set; }

        /// <summary>
        /// Returns whether the link was made; UnlinkViewBehavior reverses it.
        /// </summary>
        bool LinkViewBehavior(ABaseViewBehaviour viewBehaviour);
        bool UnlinkViewBehavior(ABaseViewBehaviour viewBehaviour);

        // Useful for testing
        bool IsViewBehaviorLinked(ABaseViewBehaviour viewBehaviour);
    }

    /// <summary>
    /// Base of every part of a view that is shown and hidden together with its parent view. It
    /// keeps its show state and the parent it is linked to, and leaves that parent when destroyed.
    /// </summary>
    public abstract class ABaseViewBehaviour : EventBehaviour
    {
        /// <summary>
        /// Undefined until the first show or hide reaches this behaviour.
        /// </summary>
        internal ShowState CurrentShowState = ShowState.Undefined;

        /// <summary>
        /// The parent that linked this behaviour; set and cleared by the parent.
        /// </summary>
        internal BaseParentViewBehaviour ParentViewBehaviour;

        public virtual void OnShowView(BaseParentViewBehaviour parentView)
        {
            CurrentShowState = ShowState.Shown;
        }

        public virtual void OnHideView(BaseParentViewBehaviour parentView)
        {
            CurrentShowState = ShowState.Hidden;
        }

        /// <summary>
        /// Leaves the parent first, so a destroyed behaviour never gets another show or hide.
        /// </summary>
        protected override void OnDestroy()
        {
            if (ParentViewBehaviour != null)
            {
                ParentViewBehaviour.UnlinkViewBehavior(this);
            }

            base.OnDestroy();
        }
    }
}
