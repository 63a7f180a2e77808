using System.Collections.Generic;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace DorlaVia.View.Behaviour
{
    /// <summary>
    /// Dynamic links are made automatically; Manual links go through LinkViewBehavior.
    /// </summary>
    public enum ViewBehaviourLinkType { Dynamic, Manual }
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
}
