/*
 * Shows one donated card with its claimed amount and progress bar, and the claim button closes the
 * window. The button listener is added in OnEnable and removed in OnDisable, both guarded for an
 * unassigned button. Only a ClaimDonatedCardsContext fills the display, and any other context
 * leaves it as it was.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Graphic;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Windows.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Clan
{
	public class ClaimDonatedCardsWindowController : WindowControllerExtended
	{
		public Button ClaimButton;
		public RewardedCardController CardDisplay;

		private void OnEnable ()
		{
			if (ClaimButton != null) {
				ClaimButton.onClick.AddListener (CloseWindow);
			}
		}

		private void OnDisable ()
		{
			if (ClaimButton != null) {
				ClaimButton.onClick.RemoveListener (CloseWindow);
			}
		}

		public override void PrepareToOpenWindow (object context)
		{
			if (context is ClaimDonatedCardsContext) {
				ClaimDonatedCardsContext cardClaimContext = (ClaimDonatedCardsContext)context;

				if (CardDisplay != null) {
					CardDisplay.LinkCard (cardClaimContext.CardID);
					CardDisplay.SetNumOfRewardedCards (cardClaimContext.ClaimAmount);
					CardDisplay.SetProgressBar ();
				}
			}
		}

		/// <summary>
		/// Context object that tells the window which card to show and how many copies were
		/// claimed.
		/// </summary>
		[System.Serializable]
		public class ClaimDonatedCardsContext
		{
			public CardID CardID;
			public int ClaimAmount;

			public ClaimDonatedCardsContext (CardID cardID, int claimAmount)
			{
				CardID = cardID;
				ClaimAmount = claimAmount;
			}
		}
	}
}
