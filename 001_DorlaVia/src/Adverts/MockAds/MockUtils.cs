/*
 * Builds a full-screen input blocker and returns it to the caller, who destroys it when done; the
 * mocks do this on close. A root object carries an overlay Canvas and a GraphicRaycaster. Its
 * child Image is tinted with the given colour and anchored from (0,0) to (1,1) with zero offsets
 * so it stretches over the whole screen. A CanvasGroup on that child blocks raycasts to UI
 * underneath.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorlaVia.Adverts.MockAds
{
    public static class MockUtils
    {
        public static GameObject ShowBlockingOverlay(Color backgroundColor)
        {
            GameObject blocker = new GameObject("ScreenBlocker", typeof(Canvas));
            blocker.AddComponent<GraphicRaycaster>();
            Canvas blockerCanvas = blocker.GetComponent<Canvas>();
            blockerCanvas.renderMode = RenderMode.ScreenSpaceOverlay;

            GameObject background = new GameObject("Image", typeof(Image));
            background.transform.parent = blocker.transform;
            Image backgroundImg = background.GetComponent<Image>();
            backgroundImg.color = backgroundColor;

            CanvasGroup blockerCanvasGroup = background.AddComponent<CanvasGroup>();
            blockerCanvasGroup.blocksRaycasts = true;
            blockerCanvasGroup.interactable = true;

            RectTransform backgroundRect = background.GetComponent<RectTransform>();
            backgroundRect.anchorMin = Vector2.zero;
            backgroundRect.anchorMax = Vector2.one;
            backgroundRect.offsetMin = Vector2.zero;
            backgroundRect.offsetMax = Vector2.zero;
            return blocker;
        }
    }
}
