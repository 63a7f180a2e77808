/*
 * Opens the configured Url in the platform's default handler when the assigned Button is clicked.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons
{    
    public class URLButton : MonoBehaviour
    {
        #region Public Fields
        public Button Button;
        public string Url;
        #endregion

        #region Private Fields
        /// <summary>
        /// Guards against adding the click listener twice when OnEnable runs again without an
        /// OnDisable in between.
        /// </summary>
        private bool listenerRegistered;
        #endregion
        
        #region Custom Utility Methods
        private void OnEnable()
        {
            if (Button != null && !listenerRegistered)
            {
                Button.onClick.AddListener(OnClicked);
                listenerRegistered = true;
            }
        }

        private void OnDisable()
        {
            if (Button != null && listenerRegistered)
            {
                Button.onClick.RemoveListener(OnClicked);
            }
            // Reset even when Button is null, so a later enable with an assigned Button registers
            // again.
            listenerRegistered = false;
        }
        private void OnClicked()
        {
            Application.OpenURL(Url);
        }
        #endregion
    }
}
