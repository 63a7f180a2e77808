/*
 * Shows the piggy bank window, where the player watches a savings balance grow and then breaks the
 * bank open to claim it. The break can be free while free uses remain, or paid through a verified
 * store purchase. Manager signals keep the balance, full ribbon and tier art current while the
 * window is enabled. Breaking swaps in the broken-pig view and leaves Claim as the next step. A
 * rewarded video can top up the bank, and tutorial step 14 can lead the player through a free
 * break and claim.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Objects;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using Assets.Scripts.Windows.Tutorial;
using DG.Tweening;
using DorlaVia.Adverts;
using DorlaVia.Notifications;
using DorlaVia.Purchasing;
using DorlaVia.Server;
using DorlaVia.Server.Playfab;
using DorlaVia.View.Window;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Assets.Scripts.Core.Dough.View;
using DorlaVia;
using DorlaVia.Utils;
using UnityEngine.Events;

namespace Assets.Scripts.Windows
{
	public class PiggyBankWindowController : WindowControllerExtended
	{
		/// <summary>
		/// Location ID sent with the rewarded video request and matched against every rewarded
		/// result.
		/// </summary>
		const string PiggyFeedVideoID = "piggyfeed";

		public PurchaseButton PurchaseButton;

		public Button BreakButtonPaid;

		public Button BreakButtonFree;

		public Button ClaimButton;

		public Button CloseButton;

		public Button VideoButton;

		public CurrencyDisplay BalanceDisplay;

		public CurrencyDisplay ClaimAmountDisplay;

		public GameObject PiggyDefault;

		public GameObject PiggyBroken;

		public GameObject RibbonFull;

		public GameObject[] TierImages;

		public Image BrokenTierImage;

		public TutorialTask Tutorial14;

		/// <summary>
		/// Set when a video is requested; nothing in this class reads it.
		/// </summary>
		bool _showingVideo;


		#region Unity

		/// <summary>
		/// Subscriptions made here are undone one for one in OnDisable, so a reused window never
		/// handles a click or signal twice.
		/// </summary>
		void OnEnable()
		{
			if (BreakButtonPaid != null)
			{
				BreakButtonPaid.onClick.AddListener(OnBreakButtonClicked);
			}

			if (BreakButtonFree != null)
			{
				BreakButtonFree.onClick.AddListener(OnBreakButtonClicked);
			}

			if (ClaimButton != null)
			{
				ClaimButton.onClick.AddListener(OnClaimButtonClicked);
			}

			if (CloseButton != null)
			{
				CloseButton.onClick.AddListener(OnCloseButtonClicked);
			}

			PiggyBankManager.Instance.SignalOnPiggyBankBalanceChanged.AddListener(OnBalanceChanged);
			PiggyBankManager.Instance.SignalOnPiggyBankFull.AddListener(OnFullChanged);
			PiggyBankManager.Instance.SignalOnPiggyBankTierChanged.AddListener(SetTier);

			// Applies the current tier now, because the tier signal only fires on later changes.
			SetTier(PiggyBankManager.Instance.CurrentTier);

			if (VideoButton != null)
			{
				VideoButton.onClick.AddListener(OnVideoButtonClicked);

				var text = VideoButton.GetComponentInChildren<TextMeshProUGUI>();

				if (text != null)
				{
					// The label shows the feed reward, so a FeedAmount of 50 reads "+50".
					text.text = "+" + PiggyBankManager.Instance.FeedAmount;
				}
			}

			AAdsManager.Instance.OnRewardedVideoResultSignal.AddListener(OnVideoCompleted);
		}

		void OnDisable()
		{
			if (BreakButtonPaid != null)
			{
				BreakButtonPaid.onClick.RemoveListener(OnBreakButtonClicked);
			}

			if (BreakButtonFree != null)
			{
				BreakButtonFree.onClick.RemoveListener(OnBreakButtonClicked);
			}

			if (ClaimButton != null)
			{
				ClaimButton.onClick.RemoveListener(OnClaimButtonClicked);
			}

			if (CloseButton != null)
			{
				CloseButton.onClick.RemoveListener(OnCloseButtonClicked);
			}

			// Unlike the ads manager below, the piggy bank manager is checked for null before its
			// listeners are removed.
			if (PiggyBankManager.Instance != null)
			{
				PiggyBankManager.Instance.SignalOnPiggyBankBalanceChanged.RemoveListener(OnBalanceChanged);
				PiggyBankManager.Instance.SignalOnPiggyBankFull.RemoveListener(OnFullChanged);
				PiggyBankManager.Instance.SignalOnPiggyBankTierChanged.RemoveListener(SetTier);
			}

			if (VideoButton != null)
			{
				VideoButton.onClick.RemoveListener(OnVideoButtonClicked);
			}

			AAdsManager.Instance.OnRewardedVideoResultSignal.RemoveListener(OnVideoCompleted);
		}

		void ShowVideoButton(bool show)
		{
			if (!VideoButton)
			{
				return;
			}

			VideoButton.gameObject.SetActive(show);
		}

		public void OnVideoButtonClicked()
		{
			SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
			// The button stays hidden until a piggyfeed result arrives. If no video is
			// ready, it shows again at once.
			ShowVideoButton(false);
			_showingVideo = true;

			// The resync suppression is requested only when a video will actually be shown.
			if (AAdsManager.Instance.IsRewardedVideoReady)
			{
				PlayfabManager.Instance.PreventNextResyncOnUnpause();
				AAdsManager.Instance.ShowRewardedVideoIfReady(PiggyFeedVideoID);
			}
			else
			{
				ShowVideoButton(true);
			}
		}

		void OnVideoCompleted(string locationID, bool completed)
		{
			// The rewarded video signal is shared with other locations. Only a completed piggyfeed
			// result feeds the bank; any piggyfeed result shows the button again.
			if (locationID == PiggyFeedVideoID)
			{
				ShowVideoButton(true);

				if (completed)
				{
					PiggyBankManager.Instance.FeedWithVideo();

					PlayfabManager.Instance.LogUseVideoReward();
				}
			}
		}
		/// <summary>
		/// Only a successful verification acts; a failed purchase leaves the pig whole and the
		/// buttons as they were.
		/// </summary>
		public void OnPurchaseVerified(Product product, bool successsful, string failureReason)
		{
			if (successsful)
			{
				// The server pays the balance of the bank that was bought open, as for a free break.
				PlayfabManager.Instance.ClaimPiggyBank(PiggyBankManager.Instance.Balance);
				BreakPiggyBank();
			}
		}

		#endregion


		#region Tutorial

		/// <summary>
		/// Hides the tutorial overlay for two seconds of real time while the break plays out, then
		/// shows it again. Because the wait is in real time, a zero time scale does not stretch it.
		/// </summary>
		System.Collections.IEnumerator WaitingForAnimationEnd(TutorialMainWindow window)
		{
			window.gameObject.SetActive(false);
			yield return new WaitForSecondsRealtime(2.0f);

			window.gameObject.SetActive(true);
		}

		/// <summary>
		/// Consumes every DestroyPig.UpdateScreenID event that has a parameter, but only the int
		/// value 1 triggers a break. Other events pass on to other handlers.
		/// </summary>
		public override void HandleGameEvent(string eventID, out bool stopPropagation, object param = null)
		{
			if (eventID == DestroyPig.UpdateScreenID
				&& param != null)
			{
				int tutorialValue = (int)param;

				if (tutorialValue == 1)
				{
					// Goes through the normal click path, so the break still happens only while a
					// free use remains.
					OnBreakButtonClicked();

					TutorialMainWindow[] mainTutorialWindows = (TutorialMainWindow[])FindObjectsOfType(typeof(TutorialMainWindow));

					if (mainTutorialWindows.Length > 0)
						StartCoroutine(WaitingForAnimationEnd(mainTutorialWindows[0]));
				}

				stopPropagation = true;
			}
			else
			{
				stopPropagation = false;
			}
		}

		#endregion

		/// <summary>
		/// Sets the view from the manager before the window appears. The free and paid break
		/// buttons are exclusive: with 0 free uses only the paid one shows, and with 2 only the
		/// free one.
		/// </summary>
		public override void PrepareToOpenWindow(object context)
		{
			var pigManager = PiggyBankManager.Instance;

			UpdateBalanceText(pigManager.Balance);

			if (BreakButtonPaid != null)
			{
				BreakButtonPaid.gameObject.SetActive(pigManager.FreeUsesRemaining <= 0);
			}

			if (BreakButtonFree != null)
			{
				BreakButtonFree.gameObject.SetActive(pigManager.FreeUsesRemaining > 0);

				// The tutorial runs only once and only on a full bank. It highlights the free
				// break and claim buttons, and its close callback saves hint data and claims.
				if (Tutorial14 != null && !GlobalData.HintsData.Tutorial14Played && PiggyBankManager.Instance.IsFull)
				{
					var tutorialObjects = new List<GameObject> { BreakButtonFree.gameObject, ClaimButton.gameObject };

					WindowManager.Instance.OpenWindowOnRoot(WindowID.TutorialMain, new TutorialContext(Tutorial14, TutorialMainWindow.GetObjectTransforms(tutorialObjects), this, true), TutorialBtnDestroyCallback);
				}
			}
			
			DisplayRibbonFull(pigManager.IsFull);
		}

		public override void OnWindowOpened()
		{
			base.OnWindowOpened();
			FirebaseManager.LogNewScreen(nameof(WindowID.PiggyBank), FirebaseManager.PuppetScreenClass.Menu);
		}

		void TutorialBtnDestroyCallback(WindowReturnData windowReturnData)
		{
			GlobalData.HintsData.Save();
			OnClaimButtonClicked();
		}

		/// <summary>
		/// Activates only the TierImages entry whose index equals tier, so with three images and
		/// tier 1 just index 1 shows. The same sprite is copied to the broken view. If that entry
		/// or its sprite is missing, the broken tier image is hidden.
		/// </summary>
		void SetTier(int tier)
		{
			if (TierImages != null)
			{
				for (int i = 0; i < TierImages.Length; i++)
				{
					if (TierImages[i] != null)
					{
						TierImages[i].SetActive(i == tier);
					}
				}

				if (BrokenTierImage != null)
				{
					bool found = false;

					if (TierImages.Length > tier && TierImages[tier] != null)
					{
						Image image = TierImages[tier].GetComponent<Image>();
						if (image != null && image.sprite != null)
						{
							found = true;
							BrokenTierImage.sprite = image.sprite;
						}
					}

					BrokenTierImage.gameObject.SetActive(found);
				}
			}

			// The product ID comes from the manager's current tier definition, not from the tier
			// argument.
			PurchaseButton.ProductID = PiggyBankManager.Instance.CurrentTierDefinition.ProductID;
		}

		void OnBreakButtonClicked()
		{
			SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

			// With no free uses left the click only plays a sound; a paid break arrives through
			// OnPurchaseVerified.
			if (PiggyBankManager.Instance.FreeUsesRemaining > 0)
			{
				FirebaseManager.LogPiggyBankOpen(PiggyBankManager.Instance.Balance, true, PiggyBankManager.Instance.CurrentTierID);
				PiggyBankManager.Instance.GetFreePiggy();
				BreakPiggyBank();
			}
		}

		void OnClaimButtonClicked()
		{
			// Claiming marks tutorial 14 as done, so the tutorial check in PrepareToOpenWindow
			// stops matching.
			GlobalData.HintsData.TutorialCompleted(new List<string> { "Tutorial14Played" }, true);

			SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
			SoundManager.PlaySFX(SoundModel.Instance.Coins);
			PiggyBankManager.Instance.Claim();
			CloseWindow();
		}

		void OnCloseButtonClicked()
		{
			CloseWindow();
		}

		void OnBalanceChanged(int newBalance, int oldBalance)
		{
			UpdateBalanceText(newBalance);
		}

		void OnFullChanged(bool isFull)
		{
			DisplayRibbonFull(isFull);
		}

		/// <summary>
		/// Balance updates stop here, so the displays keep the values shown at the moment of
		/// breaking. Hiding the break and close buttons leaves Claim as the only shown control.
		/// </summary>
		void BreakPiggyBank()
		{
			PiggyBankManager.Instance.SignalOnPiggyBankBalanceChanged.RemoveListener(OnBalanceChanged);
			SoundManager.PlaySFX(SoundModel.Instance.PiggyBankBreak, false, 0.5f);

			if (PiggyDefault != null)
			{
				PiggyDefault.SetActive(false);
			}

			if (PiggyBroken != null)
			{
				PiggyBroken.SetActive(true);
			}

			if (BreakButtonFree != null)
			{
				BreakButtonFree.gameObject.SetActive(false);
			}

			if (BreakButtonPaid != null)
			{
				BreakButtonPaid.gameObject.SetActive(false);
			}

			if (ClaimButton != null)
			{
				ClaimButton.gameObject.SetActive(true);
			}

			if (CloseButton != null)
			{
				CloseButton.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Largest balance passed to UpdateBalanceText so far; it never decreases in this class.
		/// </summary>
		long _claimAmount;

		void UpdateBalanceText(int balance)
		{
			// If the balance goes from 300 to 0, BalanceDisplay shows 0 while ClaimAmountDisplay
			// keeps 300.
			_claimAmount = MathHelper.Max(balance, _claimAmount);

			if (BalanceDisplay != null)
			{
				BalanceDisplay.SetCurrency(balance);
			}

			if (ClaimAmountDisplay != null)
			{
				ClaimAmountDisplay.SetCurrency(_claimAmount);
			}
		}

		void DisplayRibbonFull(bool display)
		{
			if (RibbonFull != null)
			{
				RibbonFull.SetActive(display);
			}
		}
	}
}
