/*
 * Toggles pause from the Escape key or a Pause call. Each toggle flips the Canvas's visibility and
 * swaps Time.timeScale between 0 and 1. Start hides the canvas.
 */
using UnityEngine;

namespace DorlaVia.View.Screen
{
    public class PauseManager : MonoBehaviour
    {
        private Canvas _canvas;

        void Start () {
            _canvas = GetComponent<Canvas>();
            _canvas.enabled = false;
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Pause();
            }
        }

        public void Pause()
        {
            _canvas.enabled = !_canvas.enabled;
            // Any non-zero scale, such as 0.5, becomes 0, and resuming always restores 1.
            Time.timeScale = Time.timeScale == 0 ? 1 : 0;
        }

        public void Quit()
        {
            Application.Quit();
        }
    }
}
