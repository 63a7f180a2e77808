/*
 * Shows a one-time social promo button whose reward state lives in the global application data, so
 * a claim outlives this component. RewardAvailable maps the chosen PromoType onto the matching
 * "clicked" flag, and OnEnable uses it to show the "+amount" label and run the animator. A click
 * while the reward is still unclaimed asks the PlayFab manager for the reward and marks it
 * claimed. It then hides the whole button through UpdateState before opening Url.
 */
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons
{    
    public class PromoButton : MonoBehaviour
    {
        public enum PromoType
        {
            Instagram,
            FB
        }

        #region Public Fields
        public Button Button;
        public GameObject RewardAmountDisplay;
        public Animator Animator;
        public GameObject Hint;
        public string Url;

        public PromoType Promo;
        #endregion

        /// <summary>
        /// True while the clicked flag for this promo's type is unset. Any PromoType other than FB
        /// or Instagram reads as false and ignores writes. Setting false stores true in the clicked
        /// flag.
        /// </summary>
        public bool RewardAvailable
        {
            get
            {
                if (Promo == PromoType.FB)
                {
                    return !Data.GlobalData.ApplicationData.FBPromoRewardClicked;
                }
                else if (Promo == PromoType.Instagram)
                {
                    return !Data.GlobalData.ApplicationData.InstagramPromoRewardClicked;
                }

                return false;
            }

            private set
            {
                if (Promo == PromoType.FB)
                {
                    Data.GlobalData.ApplicationData.FBPromoRewardClicked = !value;
                }
                else if (Promo == PromoType.Instagram)
                {
                    Data.GlobalData.ApplicationData.InstagramPromoRewardClicked = !value;
                }
            }
        }

        #region Utility Methods
        public void OnEnable()
        {
            if (Button != null)
            {
                Button.onClick.AddListener(OnClicked);
            }

            if (RewardAmountDisplay != null)
            {
                RewardAmountDisplay.SetActive(RewardAvailable);

                if (RewardAvailable)
                {
                    // Takes the first text component under this object; with an FBReward of 50 the
                    // label becomes "+50".
                    var tmp = GetComponentInChildren<TextMeshProUGUI>();
                    if (tmp != null)
                    {
                        if (Promo == PromoType.FB)
                        {
                            tmp.text = "+" + Data.GlobalData.ApplicationData.FBReward;
                        }
                        else if (Promo == PromoType.Instagram)
                        {
                            tmp.text = "+" + Data.GlobalData.ApplicationData.InstagramReward;
                        }
                    }
                }
            }

            // The animator runs only while the reward is unclaimed.
            if (Animator != null)
                Animator.enabled = RewardAvailable;
        }

        public void OnDisable()
        {
            if (Button != null)
            {
                Button.onClick.RemoveListener(OnClicked);
            }
        }

        private void OnClicked()
        {
            if (RewardAvailable)
            {
                if (Promo == PromoType.FB)
                {
                    Singleton<PlayfabManager>.Instance.RequestFBPromoReward();
                }
                else if (Promo == PromoType.Instagram)
                {
                    Singleton<PlayfabManager>.Instance.RequestInstagramPromoReward();
                }

                // Cleared locally right after the server request, so a second click before the
                // next enable does not request the reward again.
                RewardAvailable = false;
                RewardAmountDisplay.SetActive(false);
            }

            // Once the reward is claimed this deactivates the button, which fires OnDisable and
            // removes the click listener; the link still opens on this click.
            UpdateState();
            Application.OpenURL(Url);
        }

        private void RefreshHint()
        {
            if (Hint == null) return;

            if (RewardAvailable)
            {
                Hint.SetActive(false);
                return;
            }
        }
        
        public void UpdateState()
        {
            gameObject.SetActive(RewardAvailable);
        }

        #endregion
    }

}
