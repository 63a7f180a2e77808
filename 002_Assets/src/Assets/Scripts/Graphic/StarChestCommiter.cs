/*
 * Forwards a commit to a linked ChestStarTimer and can hide its own GameObject, exposing both as
 * parameterless methods that can be wired to events.
 */
using Assets.Scripts.Timers;
using UnityEngine;

namespace Assets.Scripts.Graphic
{
    public class StarChestCommiter : MonoBehaviour
    {
        public ChestStarTimer StarChestScript;

        public void Start()
        {
        }

        private void Update()
        {
        }

        /// <summary>
        /// Does nothing when no timer is assigned.
        /// </summary>
        public void OnValueCommit()
        {
            if (StarChestScript != null)
            {
                StarChestScript.CommitValue();
            }
        }

        public void DeactivateSelf()
        {
            gameObject.SetActive(false);
        }
    }
}
