/*
 * Shows a cross-promotion for another game, described by the CrossPromoRecord passed as the
 * context. It displays the name, two downloaded images and a reward amount, and counts each
 * showing in the saved stats. Install logs the action, claims the reward through PlayfabManager,
 * queues the reward for display and opens the record's URL. When the app regains focus with a
 * queued reward, OnApplicationFocus opens the BoughtCurrency window, whose callback adds the
 * currency locally and closes this window. Close only logs action 0 and closes.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Server.Playfab;
using DorlaVia.View.Window;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    public class CrossPromoWindowController : WindowControllerExtended
    {
        public CurrencyAmount RewardedCurrency;
        [Space(5)]
        public TextMeshProUGUI GameName;
        public Image ThumbImage;
        public Image MainImage;
        public Button InstallButton;
        public Button CloseButton;
        public CurrencyDisplay RewardDisplay;
        public GameObject LoadingScreen;

        private string _url;
        /// <summary>
        /// Counts finished image downloads. The loading screen is hidden once both coroutines
        /// started in PrepareToOpenWindow have finished.
        /// </summary>
        private int _numOfAssetsLoaded;
        private CrossPromoRecord _cpRecord;

        public CrossPromoWindowController() { }

        public override void PrepareToOpenWindow(object context)
        {
            if (context != null)
            {
                if (LoadingScreen)
                {
                    LoadingScreen.SetActive(true);
                }
                _numOfAssetsLoaded = 0;
                // Direct cast, so a non-null context of any other type throws
                // InvalidCastException.
                _cpRecord = (CrossPromoRecord)context;
                GameName.text = _cpRecord.Name;
                StartCoroutine(DownloadImageAndSetSprite(_cpRecord.PicUrl, MainImage, TextureFormat.RGB24));
                StartCoroutine(DownloadImageAndSetSprite(_cpRecord.ThumbUrl, ThumbImage, TextureFormat.DXT1));
                _url = _cpRecord.GPlayUrl;
                RewardDisplay.SetCurrency(RewardedCurrency);

                bool found = false;
                // Searches by name. The first matching entry gets its count incremented, otherwise
                // a new entry starts at 1, and the stats are saved on every open.
                for (int i = 0; i < GlobalData.StatsData.NumOfShowedPromo.Count; i++)
                {
                    CrossPromoInfo promo = GlobalData.StatsData.NumOfShowedPromo[i];
                    if (promo.Name == _cpRecord.Name)
                    {
                        promo.NumOfShows++;
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    GlobalData.StatsData.NumOfShowedPromo.Add(new CrossPromoInfo(_cpRecord.Name, 1));
                }

                GlobalData.StatsDS.Save();
            }
        }

        public override void OnWindowOpened()
        {
            FirebaseManager.LogCrossPromoShown(_cpRecord.Name);
        }

        void OnEnable()
        {
            if (InstallButton)
            {
                InstallButton.onClick.AddListener(OnInstallButtonClick);
            }
            if (CloseButton)
            {
                CloseButton.onClick.AddListener(OnCloseClick);
            }
        }

        void OnDisable()
        {
            if (InstallButton)
            {
                InstallButton.onClick.RemoveListener(OnInstallButtonClick);
            }
            if (CloseButton)
            {
                CloseButton.onClick.RemoveListener(OnCloseClick);
            }
        }

        void Start()
        {

        }

        void Update()
        {

        }

        void OnApplicationFocus(bool hasFocus)
        {
            // Runs only when focus returns and a reward is queued. It dequeues exactly one reward
            // per focus event.
            if (hasFocus && PlayfabManager.Instance.PendingRewardsToDisplay.Count > 0)
            {
                WindowManager.Instance.OpenWindow(WindowID.BoughtCurrency, GetOpenedWindowDetail(), PlayfabManager.Instance.PendingRewardsToDisplay.Dequeue(), OnRewardObtainedCallback);
            }
        }

        public void OnInstallButtonClick()
        {
            FirebaseManager.LogCrossPromoAction(_cpRecord.Name, 1);
            // The reward value is cast to int, which truncates any fractional part.
            PlayfabManager.Instance.ClaimCrossPromo(_cpRecord.Name, (int)RewardedCurrency.Value);
            PlayfabManager.Instance.CrossPromo.ShowedGames.Add(_cpRecord.Name);
            // The queued list is consumed by OnApplicationFocus after the player returns from the
            // opened URL.
            PlayfabManager.Instance.PendingRewardsToDisplay.Enqueue(new System.Collections.Generic.List<CurrencyAmount>() { new CurrencyAmount(RewardedCurrency.ID, RewardedCurrency.Value)});
            PlayfabManager.Instance.PreventNextResyncOnUnpause();
            Application.OpenURL(_url);
        }

        public void OnCloseClick()
        {
            FirebaseManager.LogCrossPromoAction(_cpRecord.Name, 0);
            CloseWindow();
        }

        private IEnumerator DownloadImageAndSetSprite(string url, Image chosenImage, TextureFormat format)
        {
            // Yielding the WWW object suspends the coroutine until the download completes.
            WWW www = new WWW(url);
            yield return www;

            // The 2x2 texture is a placeholder that LoadImageIntoTexture resizes to the downloaded
            // image. The sprite covers the whole texture with a centred pivot at 100 pixels per
            // unit.
            Texture2D texture = new Texture2D(2, 2, format, false);
            www.LoadImageIntoTexture(texture);
            Rect rec = new Rect(0, 0, texture.width, texture.height);
            Sprite spriteToUse = Sprite.Create(texture, rec, new Vector2(0.5f, 0.5f), 100);
            chosenImage.sprite = spriteToUse;
            www.Dispose();

            // Incremented by each of the two coroutines, so the second to finish hides the loading
            // screen.
            _numOfAssetsLoaded++;
            if (_numOfAssetsLoaded == 2 && LoadingScreen)
            {
                LoadingScreen.SetActive(false);
            }
        }

        private void OnRewardObtainedCallback(WindowReturnData windowReturnData)
        {
            // Adds RewardedCurrency regardless of the return data, then closes this window.
            Currency.Instance.AddCurrencyLocal(RewardedCurrency);
            CloseWindow();
        }
    }
}
