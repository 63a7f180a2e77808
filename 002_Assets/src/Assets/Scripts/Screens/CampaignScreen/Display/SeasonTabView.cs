/*
 * Shows a campaign season tab in one of three states by swapping its background sprite, showing or
 * hiding a status icon and turning its button on or off, and enlarges the tab while it is
 * selected. Every referenced component is checked for null before use, so a tab with a missing
 * Background, StatusImage or Button still has its other parts updated.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.CampaignScreen.Display
{
    public class SeasonTabView : MonoBehaviour
    {
        public enum State
        {
            Locked,
            Unlocked,
            Completed
        }

        public Button Button;
        public Image Background;
        public Image StatusImage;

        [Space(5)]
        public Sprite LockedBackground;
        public Sprite UnlockedBackground;
        public Sprite CompletedBackground;

        [Space(5)]
        public Sprite LockedIcon;
        public Sprite CompletedIcon;

        private RectTransform _rectTransform;

        /// <summary>
        /// Locked shows the lock icon and blocks clicks, Unlocked hides the status icon and allows
        /// clicks, and Completed shows the completed icon and allows clicks; a value outside these
        /// three changes nothing.
        /// </summary>
        public void SetState(State state)
        {
            switch(state)
            {
                case State.Locked:
                    if (Background != null)
                        Background.sprite = LockedBackground;
                    if (StatusImage != null)
                    {
                        // The icon is switched back on here because the Unlocked branch switches
                        // it off.
                        StatusImage.enabled = true;
                        StatusImage.sprite = LockedIcon;
                    }
                    // Disabling the Button component stops it from reacting to clicks, so a locked
                    // tab sends no click.
                    if (Button != null)
                        Button.enabled = false;
                    break;
                case State.Unlocked:
                    if (Background != null)
                        Background.sprite = UnlockedBackground;
                    if (StatusImage != null)
                        StatusImage.enabled = false;
                    if (Button != null)
                        Button.enabled = true;
                    break;
                case State.Completed:
                    if (Background != null)
                        Background.sprite = CompletedBackground;
                    if (StatusImage != null)
                    {
                        StatusImage.enabled = true;
                        StatusImage.sprite = CompletedIcon;
                    }
                    if (Button != null)
                        Button.enabled = true;
                    break;
            }
        }

        /// <summary>
        /// The RectTransform is looked up on the first call and cached. Selection scales x and y to
        /// 1.2 and keeps z at 1; deselection restores (1, 1, 1).
        /// </summary>
        public void SetSelected(bool selected)
        {
            if (_rectTransform == null)
                _rectTransform = GetComponent<RectTransform>();
            if(selected)
            {
                _rectTransform.localScale = new Vector3(1.2f, 1.2f, 1.0f);
            }
            else
            {
                _rectTransform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// Reads the anchored x of the RectTransform that SetSelected caches.
        /// </summary>
        public float GetLocalX()
        {
            return _rectTransform.anchoredPosition.x;
        }
    }
}
