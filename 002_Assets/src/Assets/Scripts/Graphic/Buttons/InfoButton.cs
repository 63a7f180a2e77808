/*
 * Flips an info bubble between shown and hidden on each ToggleBubble call, and hides it once Start
 * runs.
 */
using UnityEngine;

namespace Assets.Scripts.Graphic.Buttons
{
    public class InfoButton : MonoBehaviour
    {
        public GameObject InfoBubble;

        private void Start()
        {
            InfoBubble.SetActive(false);
        }

        private void OnValidate()
        {
        }

        public void ToggleBubble()
        {
            if (InfoBubble != null)
            {
                InfoBubble.SetActive(!InfoBubble.activeSelf);
            }
        }
    }
}
