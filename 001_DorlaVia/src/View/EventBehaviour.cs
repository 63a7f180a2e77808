/*
 * Passes string-keyed game events up a tree of behaviours. A parent registers a child with
 * AddChildBehaviour by subscribing its own SendGameEvent_Internal to the child's OnGameEvent. When
 * the child raises an event, the parent's HandleGameEvent runs and, unless it stops propagation,
 * the parent raises the event to its own parent. Destruction uses the same channel: a dying child
 * raises a reserved unlink event carrying itself, which the parent intercepts to drop it. A
 * destroyed parent also unsubscribes from its children.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace DorlaVia.View
{

    public class EventBehaviour : MonoBehaviour
    {
        // unlink is not really a native concept, just used internally to unlink child objects when they
        // are destroyed.
        private static string UNLINK_REQUEST_EVENT = "__UNLINK__";

        internal delegate void GameEventAction(string eventID, object param);

        /// <summary>
        /// Subscribers are the parents that registered this behaviour as a child, so raising it
        /// sends an event upward.
        /// </summary>
        internal event GameEventAction OnGameEvent;

        internal List<EventBehaviour> ChildEventBehaviors;

        protected virtual void OnDestroy()
        {
            // The parent is told to drop this child first, while it is still subscribed;
            // OnGameEvent is cleared only at the end.
            RemoveFromParent();

            if (ChildEventBehaviors != null)
            {
                for (var i = 0; i < ChildEventBehaviors.Count; i++)
                {
                    var childEvent = ChildEventBehaviors[i];
                    // Detaching from each child stops later events from reaching this destroyed
                    // parent.
                    childEvent.OnGameEvent -= SendGameEvent_Internal;
                }

                ChildEventBehaviors = null;
            }

            OnGameEvent = null;
        }

        public bool AddChildBehaviour(EventBehaviour eventBehaviour)
        {
            if (ChildEventBehaviors == null)
            {
                ChildEventBehaviors = new List<EventBehaviour>(3);
            }

            // A duplicate add returns false and subscribes nothing, so the handler is never
            // attached twice to one child.
            if (!ChildEventBehaviors.Contains(eventBehaviour))
            {
                eventBehaviour.OnGameEvent += SendGameEvent_Internal;
                ChildEventBehaviors.Add(eventBehaviour);
                return true;
            }

            return false;
        }

        public void RemoveChildBehaviour(EventBehaviour eventBehaviour)
        {
            if (eventBehaviour != null && ChildEventBehaviors != null && ChildEventBehaviors.Remove(eventBehaviour))
            {
                eventBehaviour.OnGameEvent -= SendGameEvent_Internal;
            }
        }

        /// <summary>
        /// Reads the argument's children, not this instance's, from the end. For children A, B, C
        /// where A and C match T, it returns C.
        /// </summary>
        public T GetLastChildBehaviourOfType<T>(EventBehaviour eventBehaviour) where T : EventBehaviour
        {
            var childBehaviours = eventBehaviour.ChildEventBehaviors;

            if (childBehaviours == null)
            {
                return null;
            }

            var i = childBehaviours.Count;
            while (i > 0)
            {
                i--;
                var eventBehave = childBehaviours[i];
                var view = eventBehave as T;
                if (view != null)
                {
                    return view;
                }
            }

            return null;
        }

        public T GetLastChildBehaviourOfType<T>() where T : EventBehaviour
        {
            if (ChildEventBehaviors == null)
            {
                return null;
            }

            var i = ChildEventBehaviors.Count;
            while (i > 0)
            {
                i--;
                var eventBehave = ChildEventBehaviors[i];
                var view = eventBehave as T;
                if (view != null)
                {
                    return view;
                }
            }

            return null;
        }

        public void RemoveFromParent()
        {
            if (OnGameEvent != null)
            {
                // Each subscribed parent receives the unlink event with this behaviour as param
                // and removes it. With no parent, nothing happens.
                OnGameEvent(UNLINK_REQUEST_EVENT, this);
            }
        }

        /// <summary>
        /// Raises the event straight to the parents without running this behaviour's own
        /// HandleGameEvent.
        /// </summary>
        protected internal void SendGameEventSkipSelf_Internal(string eventID, object param = null)
        {
            if (OnGameEvent != null)
            {
                OnGameEvent(eventID, param);
            }
        }

        /// <summary>
        /// Not to be overwritten or called by end-user. Call SendGameEvent instead.
        /// </summary>
        /// <param name="eventID"></param>
        /// <param name="param"></param>
        protected internal virtual void SendGameEvent_Internal(string eventID, object param = null)
        {
            // The reserved unlink event is consumed here and is never handled or forwarded further
            // up.
            if (eventID == UNLINK_REQUEST_EVENT)
            {
                var linkSrc = (EventBehaviour) param;
                RemoveChildBehaviour(linkSrc);
                return;
            }

            HandleGameEvent(eventID, out var stopPropagation, param);

            // A handler that sets stopPropagation keeps the event from every ancestor.
            if (!stopPropagation && OnGameEvent != null)
            {
                OnGameEvent(eventID, param);
            }
        }
        /// <summary>
        /// See Also SendGameEvent_Internal.
        /// </summary>
        /// <param name="eventID"></param>
        /// <param name="param"></param>
        /// <param name="skipSelfHandle"></param>
        public void SendGameEvent(string eventID, object param = null, bool skipSelfHandle = false)
        {
            if (skipSelfHandle)
            {
                SendGameEventSkipSelf_Internal(eventID, param);
            }
            else
            {
                SendGameEvent_Internal(eventID, param);
            }
        }

        public virtual void HandleGameEvent(string eventID, out bool stopPropagation, object param = null)
        {
            stopPropagation = false;
        }
    }
}
