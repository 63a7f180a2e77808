/*
 * Lays out the SeasonView children in a horizontal row every time the component is enabled,
 * spacing them ItemWidth apart and centering the row on the container, whose width is set to cover
 * every view.
 */
using UnityEngine;

namespace Assets.Scripts.Screens.CampaignScreen.Display
{
    public class CampaignAlignment : MonoBehaviour
    {
        public SeasonView[] Views;
        public int ItemWidth = 1280;
                
        private void OnEnable()
        {
            RectTransform transform = gameObject.GetComponent<RectTransform>();
            float width = ItemWidth * Views.Length;
            transform.sizeDelta = new Vector2(width, 10);
            // For example, with 3 views and an ItemWidth of 1280, the width is 3840, posX starts
            // at -1280, and the views land at -1280, 0 and 1280.
            float posX = -((width - ItemWidth) /2);
            for (int i = 0; i < Views.Length; i++)
            {
                var view = Views[i];
                var viewtransform = view.GetComponent<RectTransform>();
                // Only the x coordinate of each anchored position changes; y is kept.
                var pos = viewtransform.anchoredPosition;
                pos.x = posX;
                viewtransform.anchoredPosition = pos;
                posX += ItemWidth;
            }

        }

        private void OnDisable()
        {
            for (int i = 0; i < Views.Length; i++)
            {

            }
        }

        public void OnLeftClicked()
        {

        }

        public void OnRightClicked()
        {

        }
    }
}
