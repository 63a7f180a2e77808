using UnityEngine;

namespace Assets.Scripts.SoccerMatchManager
{
    [RequireComponent(typeof(Collider2D))]
    public class ScoreTrigger : MonoBehaviour
    {
        public delegate void TriggerAction();

        public event TriggerAction OnTriggered;

        /// <summary>
        /// Fires once when a collider starts overlapping, not on every physics step while it stays.
        /// </summary>
        void OnTriggerEnter2D(Collider2D other)
        {
            if(OnTriggered != null)
                OnTriggered();
        }
    }
}
