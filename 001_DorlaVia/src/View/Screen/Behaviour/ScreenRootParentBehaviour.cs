/*
 * Parent-level counterpart of ScreenRootBehaviour. With link type AUTO, this
 * BaseParentViewBehaviour attaches itself in Awake to the first BaseScreenController on a root
 * object of its scene. The canvas and deactivate roots build their show and hide effects on it.
 */
using DorlaVia.View.Behaviour;
using UnityEngine;

namespace DorlaVia.View.Screen.Behaviour
{
    public class ScreenRootParentBehaviour : BaseParentViewBehaviour, IRootParentBehaviour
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

        protected override void Awake()
        {
            // The base Awake runs before the controller receives this behaviour.
            base.Awake();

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

            // Logs and returns false when no root object has a controller. The log tag names the
            // canvas root for every subclass.
            Debug.LogErrorFormat("[ScreenRootCanvasBehaviour] The scene '{0}' does not have ScreenController.", gameObject.scene.path);
            return false;
        }
    }
}
