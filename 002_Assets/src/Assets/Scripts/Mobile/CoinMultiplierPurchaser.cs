/*
 * Applies a coin multiplier purchase. On completion it saves MultiplyBy as the multiplier, swaps
 * the regular button for the bought one, plays the animation and sound, and fires the shared
 * CoinMultiplierBought signal. When hiding is enabled, it waits out the animation and then may
 * swap this object for NewOffer. OnEnable restores the bought look from saved data.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Boomlagoon.JSON;
using Assets.Scripts.Data;
using Assets.Scripts.Managers;
using Assets.Scripts.Utils;
using DorlaVia.Saving;
using DorlaVia.Utils;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Mobile;



namespace Assets.Scripts.Mobile
{
    public class CoinMultiplierPurchaser : MonoBehaviour
    {
        public int MultiplyBy = 2;
        public bool ShowNewOfferAfterPurchase;
        public bool HideAfterPurchase;
        public GameObject NewOffer;
        [Space(5)] 
        public OneShotAnimInstantiator AnimAfterPurchase;
        public Button RegularButton;
        public Button ButtonBought;

        /// <summary>
        /// Created on first access and static, so all instances share one signal and its listeners
        /// outlive any single component.
        /// </summary>
        private static Signal _coinMultiplierBought;

        public static Signal CoinMultiplierBought
        {
            get { return _coinMultiplierBought ?? (_coinMultiplierBought = new Signal()); }
        }

        void OnEnable()
        {
            
            // Only an exact match counts: a saved multiplier of 3 with MultiplyBy 2 leaves the
            // regular button shown.
            if (GlobalData.ApplicationData.CoinsMultiplier == MultiplyBy)
            {
                if (RegularButton != null)
                    RegularButton.gameObject.SetActive(false);

                if (ButtonBought != null)
                    ButtonBought.gameObject.SetActive(true);
            }
        }

        public void CoinsMultiplyPurchaseComplete(Product product)
        {
            GlobalData.ApplicationData.CoinsMultiplier = MultiplyBy;
            // Saving comes before the UI updates; the product argument itself is not read.
            GlobalData.ApplicationDS.Save();

            if (AnimAfterPurchase != null)
            {
                AnimAfterPurchase.CreateOneShotAnim();
            }
            
            if (RegularButton != null)
                RegularButton.gameObject.SetActive(false);

            if (ButtonBought != null)
                ButtonBought.gameObject.SetActive(true);

            CoinMultiplierBought.Dispatch();

            SoundManager.PlaySFX(SoundModel.Instance.Coins);

            if (HideAfterPurchase)
            {
                // Inside the coroutine, nothing changes unless ShowNewOfferAfterPurchase is set
                // and NewOffer is assigned.
                StartCoroutine(AfterPurchase());
            }
        }

        IEnumerator AfterPurchase()
        {
            var waitTime = AnimAfterPurchase == null ? 1f : AnimAfterPurchase.GetAnimationLength();
            // Realtime waiting ignores Time.timeScale, so the swap still happens while the game is
            // paused; with no animation the wait is 1 second.
            yield return new WaitForSecondsRealtime(waitTime);

            if (ShowNewOfferAfterPurchase && NewOffer != null)
            {
                NewOffer.SetActive(true);
                this.gameObject.SetActive(false);
            }
            
        }
    }
}
