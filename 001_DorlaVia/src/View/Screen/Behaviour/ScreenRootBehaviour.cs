/*
 * Marks a non-parent view behaviour as part of a screen. When its link type is AUTO, it attaches
 * itself in Awake to the scene's screen controller. The controller is the first
 * BaseScreenController found on a root object of the same scene; nested objects are not searched.
 * Other link types skip linking in Awake.
 */
using DorlaVia.View.Behaviour;
using UnityEngine;

namespace DorlaVia.View.Screen.Behaviour
{
    public class ScreenRootBehaviour : ABaseViewBehaviour, IViewBehaviour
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

        internal virtual void Awake()
        {
            if (LinkType == ViewBehaviourLinkType.AUTO)
            {
                FindAndLinkToScreenController();
            }
        }

        internal bool FindAndLinkToScreenController()
        {
            BaseScreenController controller = null;

            // go trough all the root objects until the scrren controller is found.
            var rootObjects = gameObject.scene.GetRootGameObjects();
            // Stops at the first root object that has a controller, in the order
            // GetRootGameObjects returns them.
            foreach (var root in rootObjects)
            {
                if ((controller = root.GetComponent<BaseScreenController>()) != null)
                {
                    break;
                }
            }

            if (controller != null)
            {
                controller.LinkViewBehavior(this);
                return true;
            }

            // Logs and returns false when no root object carries a controller, leaving the
            // behaviour unlinked.
            Debug.LogErrorFormat("[ScreenRootCanvasBehaviour] The scene '{0}' does not have ScreenController.", gameObject.scene.path);
            return false;
        }
    }
}
