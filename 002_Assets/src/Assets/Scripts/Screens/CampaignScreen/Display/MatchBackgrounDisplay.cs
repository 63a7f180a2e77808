/*
 * Picks the sprite for a campaign match's background image and the tint of its trail points from
 * three serialized flags: locked, latest and star count. Setting IsLocked, IsLatest or Stars
 * stores the value and at once recomputes both visuals through UpdateImage. Because of that,
 * callers can set the flags in any order, and the last assignment leaves a consistent result.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.CampaignScreen.Display
{
    public class MatchBackgrounDisplay : MonoBehaviour
    {
        public Image Image;
        public Sprite LockedSprite;
        public Sprite UnlockedSprite;
        
        public Sprite BronzeSprite;
        public Sprite SilveSprite;
        public Sprite GoldSprite;

        public Sprite LatestSprite;

        public Image TrailPoints;

        public Color ColorUnlocked;
        public Color ColorLocked;
        public Color ColorLatest;

        /// <summary>
        /// Serialized so the state can be edited in the Inspector. Editing the field there does not
        /// run UpdateImage; only the property setters do.
        /// </summary>
        [SerializeField]
        private bool _isLocked;
        public bool IsLocked
        {
            get { return _isLocked; }
            set
            {
                _isLocked = value;
                UpdateImage();
            }
        }

        [SerializeField]
        private bool _isLatest;
        public bool IsLatest
        {
            get { return _isLatest; }
            set
            {
                _isLatest = value;
                UpdateImage();
            }
        }

        [SerializeField]
        private int _stars;
        public int Stars
        {
            get { return _stars; }
            set
            {
                _stars = value;
                UpdateImage();
            }
        }

        /// <summary>
        /// IsLatest wins over everything. With zero stars, the lock state chooses the sprite.
        /// Otherwise the star count picks a medal sprite. Example: IsLatest false and Stars 2 give
        /// SilveSprite whatever IsLocked is.
        /// </summary>
        private void UpdateImage()
        {
            if (Image != null)
            {
                if (IsLatest)
                {
                    Image.sprite = LatestSprite;
                }
                else if (Stars == 0)
                {
                    Image.sprite = IsLocked ? LockedSprite : UnlockedSprite;
                }
                else
                {
                    switch (Stars)
                    {
                        case 1:
                        Image.sprite = BronzeSprite;
                        break;

                        case 2:
                        Image.sprite = SilveSprite;
                        break;

                        case 3:
                        Image.sprite = GoldSprite;
                        break;

                        // Any count outside 1 to 3, such as 4 or -1, falls back to LockedSprite.
                        default:
                        Image.sprite = LockedSprite;
                        break;
                    }
                }
            }

            // The trail colour ignores Stars; only the latest and lock states decide it.
            if (TrailPoints != null)
            {
                if (IsLatest)
                {
                    TrailPoints.color = ColorLatest;
                }
                else
                {
                    TrailPoints.color = IsLocked ? ColorLocked : ColorUnlocked;
                }
            }
        }
    }
}
