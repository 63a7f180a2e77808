using UnityEngine;

namespace Assets.Scripts.SoccerMatchManager
{
    [RequireComponent(typeof(Collider2D))]
    public class ScoreTrigger : MonoBehaviour
    {
        public delegate void TriggerAction();

        public event TriggerAction OnTriggered;

        /// <summary>
        /// Fires on every physics step while any collider overlaps, not just once on entry.
        /// </summary>
        void OnTriggerStay2D(Collider2D other)
        {
            if(OnTriggered != null)
                OnTriggered();
        }
    }
}
