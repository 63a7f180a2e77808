/*
 * Fills and runs the window that shows the rewards from an opened chest. PrepareToOpenWindow
 * accepts three kinds of context. A ChestFullID makes it generate rewards from the chest. An int
 * slot number makes it read that slot's stored reward and clear the slot. A ClaimChestParams
 * carries rewards already computed. When any rewards exist, the close button is hidden and the
 * rewards are both shown and kept in fields. When the display signals that its animation is done,
 * those fields are granted, and the close button comes back 1.5 seconds later.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Graphic;
using Assets.Scripts.Mobile;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using Assets.Scripts.Windows.Tutorial;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DorlaVia.View.Window;

namespace Assets.Scripts.Windows
{
	public class ClaimChestController : WindowControllerExtended
	{
		[Header ("Reward display")] public TextMeshProUGUI TapToOpenText;
		public OpenChestVideoReward VideoRewardButton;
		public ChestRewardsDisplay ChestRewardsDisplay;
		[Header ("Buttons")] public Button CloseButton;

		/// <summary>
		/// These are the lists that ApplyRewards grants. They are set only in PrepareToOpenWindow,
		/// when the reward count is above zero.
		/// </summary>
		[SerializeField] List<CurrencyAmount> _currencyRewards;
		List<CardAmount> _cardRewards;
		
		/// <summary>
		/// Set true if any TutorialMainWindow exists when the window is prepared. Nothing here sets
		/// it back to false.
		/// </summary>
		bool ActiveTutorial = false;

		public override void PrepareToOpenWindow (object context)
		{
			if (FindObjectsOfType (typeof(TutorialMainWindow)) as TutorialMainWindow[] is TutorialMainWindow[] instanceList &&
			    instanceList.Length != 0) {
				ActiveTutorial = true;
			}
			
			// The chest stays non-interactive until OnWindowOpened, so taps during the opening
			// transition do nothing.
			ChestRewardsDisplay.ChestInteractable = false;
			var chestFullID = ChestFullID.Default ();
			Chest chest = null;
			List<CurrencyAmount> currencyRewards = new List<CurrencyAmount> ();
			List<CardAmount> cardRewards = new List<CardAmount> ();
			// The close button starts visible and is hidden only when rewards were found. A window
			// with no rewards, or with an unknown context, can still be closed.
			ResetSetup ();

			if (context is ChestFullID id) {
				chestFullID = id;

				chest = SoccerCurrency.SoccerInstance.GetChest (chestFullID.ChestID, chestFullID.SecondaryID);
				if (chest != null) {
					if (TapToOpenText != null) {
						TapToOpenText.enabled = true;
					}

					chest.ConditionalReward.GenerateRewards (ref currencyRewards, ref cardRewards, true);
					if ((currencyRewards.Count + cardRewards.Count) > 0) {
						CloseButton.gameObject.SetActive (false);
						ChestRewardsDisplay.SetChest (chest);
						ChestRewardsDisplay.SetRewards (currencyRewards, cardRewards, 0);
						_currencyRewards = currencyRewards;
						_cardRewards = cardRewards;
					}
				}
			}
			else if (context is int intx) {
				// The int is a slot number in TruhlyData. FortunateDrawBox entries are skipped
				// entirely: nothing is displayed, the slot is not cleared, and the close button
				// stays visible.
				var truhla = GlobalData.TruhlyData.GetTruhla (intx);
				if (truhla.ChestID != ChestID.FortunateDrawBox) {
					chestFullID = new ChestFullID (truhla.ChestID, truhla.ChestSecondaryID);
					chest = SoccerCurrency.SoccerInstance.GetChest (chestFullID.ChestID, chestFullID.SecondaryID);

					if (chest != null) {
						if (TapToOpenText != null) {
							TapToOpenText.enabled = true;
						}

						int giftType = 0;

						// Only 1 to 4 map to slot names. For example, 2 becomes "Slot2". Any other
						// number finds the chest but gathers no rewards, so nothing is shown.
						if (intx >= 1 && intx <= 4) {
							string slotName = "Slot" + intx;
							ChestSlotReward slotReward =
								ChestManager.Instance.GetSlotReward (ChestIDUtils.ChestSlotStringToID (slotName));
						
							if (slotReward != null) {
								foreach (var curr in slotReward.Currs) {
									// Each stored ID indexes Currency.Instance.Abbreviations.
									// SaveIDtoID turns that string into a currency ID, and
									// AddCurrencyAmount merges amounts into the list.
									CurrencyAmount.AddCurrencyAmount (ref currencyRewards,
										CurrencyUtils.SaveIDtoID (Currency.Instance.Abbreviations[curr.ID]), curr.Amount);
								}

								foreach (var card in slotReward.Cards) {
									CardAmount.AddCardAmount (ref cardRewards, CardDef.StringToID (card.ID), card.Amount);
								}

								giftType = slotReward.Gift;
							}
						}

						// The slot is cleared whenever the chest was found, even if its reward was
						// missing or empty.
						GlobalData.TruhlyData.ClearTruhlu(intx);

						if ((currencyRewards.Count + cardRewards.Count) > 0) {
							CloseButton.gameObject.SetActive (false);
							ChestRewardsDisplay.SetChest (chest);
							ChestRewardsDisplay.SetRewards (currencyRewards, cardRewards, giftType);
							_currencyRewards = currencyRewards;
							_cardRewards = cardRewards;
						}
					}
				}
			}
			else if (context is ClaimChestParams) {
				// These lists are displayed and stored by reference, without a copy.
				ClaimChestParams chestParams = (ClaimChestParams) context;

				chest = SoccerCurrency.SoccerInstance.GetChest (chestParams.ChestID, chestParams.SecondaryID);
				if (chest != null) {
					if (TapToOpenText != null) {
						TapToOpenText.enabled = true;
					}

					if ((chestParams.CurrencyRewards.Count + chestParams.CardRewards.Count) > 0) {
						CloseButton.gameObject.SetActive (false);
						ChestRewardsDisplay.SetChest (chest);
						ChestRewardsDisplay.SetRewards (chestParams.CurrencyRewards, chestParams.CardRewards, chestParams.Gift);
						_currencyRewards = chestParams.CurrencyRewards;
						_cardRewards = chestParams.CardRewards;
					}
				}
			}
			else {
				// An unrecognized context returns before the video button is given a chest ID.
				return;
			}

			// Unity's object-to-bool check is false when the button is unassigned or destroyed.
			// For skipped FortunateDrawBox slots, the ID comes from ChestFullID.Default.
			if (VideoRewardButton) {
				VideoRewardButton.ChestID = chestFullID.ChestID;
			}
		}

		public override void OnWindowOpened ()
		{
			base.OnWindowOpened ();
			ChestRewardsDisplay.ChestInteractable = true;

			//Log new screen
			FirebaseManager.LogNewScreen (WindowID.ClaimChest.ToString (), FirebaseManager.PuppetScreenClass.Menu);
		}

		protected override void ShowWindow ()
		{
			base.ShowWindow ();
			// Subscribing here and unsubscribing in HideWindow keeps one subscription for each
			// time the window is shown.
			CloseButton.onClick.AddListener (OnCloseClicked);
			ChestRewardsDisplay.OnAnimationDoneSignal.AddListener (OnCardAnimationDone);
		}

		protected override void HideWindow ()
		{
			base.HideWindow ();
			CloseButton.onClick.RemoveListener (OnCloseClicked);
			ChestRewardsDisplay.OnAnimationDoneSignal.RemoveListener (OnCardAnimationDone);
		}

		void ResetSetup ()
		{
			CloseButton.gameObject.SetActive (true);
		}

		void ApplyRewards ()
		{
			Currency.Instance.AddCurrencies (_currencyRewards, true, true);
			CardUtils.UnlockAndAddCards (_cardRewards, true);
		}

		void OnCardAnimationDone ()
		{
			// Rewards are granted only when the card animation finishes, not when the window
			// opens.
			ApplyRewards ();
			// Invoke looks up the method by name at runtime, so renaming ActivateCloseButton
			// quietly stops the button from coming back.
			Invoke ("ActivateCloseButton", 1.5f);
		}

		void ActivateCloseButton ()
		{
			CloseButton.gameObject.SetActive (true);
		}

		void OnCloseClicked ()
		{
			SoundManager.PlaySFX (SoundModel.Instance.ButtonClick);
			// Runs only when multiplayer wins are exactly 1 and the third chest tutorial has not
			// played. It marks that tutorial done, saves, and logs the step once.
			if (GlobalData.StatsData.MatchesWonMultiplayer == 1 &&
			    GlobalData.HintsData.ChestTutorial3Played == false) {
				GlobalData.HintsData.TutorialCompleted (new List<string> {"ChestTutorial3Played"}, true);
				GlobalData.HintsData.Save ();
				FirebaseManager.LogTutorialProgress (FirebaseManager.TutorialPart._1_03_TutChestClaimed);
			}

			CloseWindow ();
		}
	}
}
