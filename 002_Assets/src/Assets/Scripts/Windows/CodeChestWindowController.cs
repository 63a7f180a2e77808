/*
 * Lets the player type a promo code, send it to a PlayFab cloud script and show what it grants.
 * Each input change re-checks the field after the frame ends and enables the open-chest button
 * only while text is present. Clicking that button sends the code through PlayfabManager, hides
 * the form and shows a loading popup. The reply callback reads an integer result. On 0 it shows
 * the chest reward, fills a currency or card display and applies the reward locally; on -1 it
 * shows the invalid-code message, and on any other value the already-taken message, logging each
 * outcome to Firebase.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Server.Playfab;
using PlayFab.ClientModels;
using PlayFab.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    public class CodeChestWindowController : WindowControllerExtended
    {
        public Button              CloseButton;
        public Button              GetTheCodeButton;
        public Button              OpenChestButton;
        public Button              TakeTheRewardButton;
        public TMP_InputField      InputField;
        public TextMeshProUGUI     CodeInvalidText;
        public TextMeshProUGUI     CodeTakenText;
        public GameObject          WindowContent;
        public GameObject          LoadingPopup;
        public GameObject          ChestReward;
        public GameObject          Confets;
        public RewardedCardController RewardedCard;
        public CurrencyRewardCard  RewardedCurrency;

        /// <summary>
        /// Takes no context; all setup for an opening happens in OnEnable.
        /// </summary>
        public override void PrepareToOpenWindow(object context)
        {
        }

        /// <summary>
        /// Listeners are added on every enable and removed in OnDisable, so reopening the window
        /// does not stack duplicate handlers. The open button starts non-interactable, and both
        /// error texts and the confetti start hidden, so each opening begins with a clean form.
        /// </summary>
        private void OnEnable()
        {
            if (CloseButton)        CloseButton.onClick.AddListener(CloseWindow);
            
            if (GetTheCodeButton)   GetTheCodeButton.onClick.AddListener(OnGetTheCodeClick);
            
            if (OpenChestButton)
            {
                OpenChestButton.onClick.AddListener(OnChestOpenClick);
                OpenChestButton.interactable = false;
            }
            
            if (TakeTheRewardButton)   TakeTheRewardButton.onClick.AddListener(TakeTheReward);
            
            if(CodeInvalidText != null)
                CodeInvalidText.gameObject.SetActive(false);
            
            if(CodeTakenText != null)
                CodeTakenText.gameObject.SetActive(false);
            
            if(Confets != null)
                Confets.gameObject.SetActive(false);
        }
        
        private void OnDisable(){
            if (CloseButton)        CloseButton.onClick.RemoveListener(CloseWindow);
            if (GetTheCodeButton)   GetTheCodeButton.onClick.RemoveListener(OnGetTheCodeClick);
            if (OpenChestButton)    OpenChestButton.onClick.RemoveListener(OnChestOpenClick);
            if (TakeTheRewardButton) TakeTheRewardButton.onClick.RemoveListener(TakeTheReward);
        }
     

        private void OnGetTheCodeClick()
        {
            // Opens a fixed external link in the default browser; nothing in the window changes.
            Application.OpenURL("https://www.instagram.com/example_studio/");
        }

        private void OnChestOpenClick()
        {
            // The reply arrives later in ParsePromoCodeResult, which either restores the form or
            // shows the reward, and then hides the loading popup again.
            PlayfabManager.Instance.RequestPromoCodeReward(InputField.text, ParsePromoCodeResult);
            WindowContent.SetActive(false);
            LoadingPopup.SetActive(true);
        }

        private void TakeTheReward()
        {
            CloseWindow(true);
        }

        public void OnInputTextChange(string text)
        {
            // Each change starts its own coroutine, and the check reads InputField.text itself
            // rather than the passed text.
            StartCoroutine(WaitAndCheckInput());
        }

        //Parse the server responds
        private void ParsePromoCodeResult(ExecuteCloudScriptResult result)
        {
            // The reply is expected to hold a numeric "result" and, on success, a "reward" object
            // with "ID" and "Amount" fields.
            var resultData = (JsonObject)result.FunctionResult;

            if (resultData == null)
            {
                Debug.LogError("Playfab: ParsePromoCodeResult() Function result returned null");
                return;
            }
          
            var responseResult = System.Convert.ToInt32(resultData["result"]);

            // On success WindowContent stays hidden from OnChestOpenClick, so only the chest
            // reward and the confetti remain visible.
            if (responseResult == 0)
            {

                var reward = (JsonObject)resultData["reward"];
                var rewardID =  (string) reward["ID"];
                var amount = System.Convert.ToInt32(reward["Amount"]);
                
                FillAndShowTheReward(rewardID,amount);
                
                ChestReward.SetActive(true);
                
                Confets.SetActive(true);
                
                // Set code inserted bool to true
                Assets.Scripts.Data.GlobalData.ApplicationData.PromoCodeInserted = true;
                
                FirebaseManager.LogPromoCodeInsert(true);
            }
            else if (responseResult == -1)
            {
                // The form comes back so the player can edit the code, with only the invalid
                // message showing.
                WindowContent.SetActive(true);
                CodeTakenText.gameObject.SetActive(false);
                CodeInvalidText.gameObject.SetActive(true);
                
                FirebaseManager.LogPromoCodeInsert(false);
            }
            //Taken
            else
            {
                //enable the correct error messaage
                WindowContent.SetActive(true);
                CodeTakenText.gameObject.SetActive(true);
                CodeInvalidText.gameObject.SetActive(false);
                
                FirebaseManager.LogPromoCodeInsert(false);
            }
            // Reached for all three outcomes, closing the loading popup opened in
            // OnChestOpenClick.
            LoadingPopup.SetActive(false);
        }

        /// <summary>
        /// Treats exactly three IDs as currencies and anything else as a card ID; the reward is
        /// both displayed and credited locally. For example, ID "CN" with amount 100 is looked up
        /// in the abbreviation table, converted from save ID to currency ID, and 100 of it is
        /// added.
        /// </summary>
        private void FillAndShowTheReward(string rewardID, int amount)
        {
            //currency rewarded
            if ( rewardID == "CN" || rewardID =="DM" ||rewardID == "SH")
            {
                CurrencyDisplay curr = RewardedCurrency.GetComponent<CurrencyDisplay>();
                CurrencyAmount currAmount = new CurrencyAmount(CurrencyUtils.SaveIDtoID(Currency.Instance.Abbreviations[rewardID]), amount);
                curr.SetCurrency(currAmount);
                
                Currency.Instance.AddCurrencyLocal(currAmount);
                
                if(RewardedCard)
                    RewardedCard.gameObject.SetActive(false);
                RewardedCurrency.gameObject.SetActive(true);
                
            }//card rewarded
           else
            {
                // An ID that does not map to a card yields CardID.None, in which case nothing is
                // shown or added.
                CardID id = CardIDUtils.ToEnum(rewardID);

                if (id != CardID.None)
                {
                    if (RewardedCard!=null)
                    {
                        RewardedCard.LinkCard(id);
                        RewardedCard.SetNumOfRewardedCards(amount);
                        RewardedCard.SetProgressBar();
                
                        RewardedCard.gameObject.SetActive(true);
                    }

                    // Cards are added even when RewardedCard is not assigned; only the display is
                    // skipped.
                    CardUtils.AddCards(id, amount, true);

                    RewardedCurrency.gameObject.SetActive(false);
                }
            }
        }
        
        IEnumerator WaitAndCheckInput()
        {
            // The check runs after the current frame ends: a text length of 0 disables the open
            // button, and any other length enables it.
            yield return new WaitForEndOfFrame();
            
            if (InputField.text.Length > 0)
            {
                if(OpenChestButton != null)
                    OpenChestButton.interactable = true;
            }
            else
            {
                if(OpenChestButton != null)
                    OpenChestButton.interactable = false;
            }
            
        }
    }
}
