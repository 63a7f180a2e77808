/*
 * Shows a popup of the currency amounts passed in as the open context, revealing only the coin,
 * diamond and shield rows that appear in that list. PrepareToOpenWindow hides all three rows,
 * plays a coin sound, then shows and fills each row whose currency appears in the list. A later
 * entry for the same currency overwrites the earlier label text. The close listener is added on
 * show and removed on hide, so reopening never registers it twice.
 */
using System.Collections.Generic;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Utils;
using DorlaVia.View.Window;
using Assets.Scripts.Windows.Extensions;
using Assets.Scripts.Data;
using TMPro;
using Assets.Scripts.Utils.Firebase;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Leaderboard
{
	public class BoughtCurrencyController : WindowControllerExtended
	{
		[Space]
		public GameObject DiamondGO;
		public GameObject CoinsGO;
		public GameObject ShieldGO;
		public TextMeshProUGUI Diamonds;
		public TextMeshProUGUI Coins;
		public TextMeshProUGUI Shield;
		public Button Close;
		protected override void ShowWindow()
		{
			base.ShowWindow();
			if (this.Close != null)
			{
				this.Close.onClick.AddListener(OnClicked);
			}
		}

		protected override void HideWindow()
		{
			base.HideWindow();
			if (this.Close != null)
			{
				this.Close.onClick.RemoveListener(OnClicked);
			}
		}
		public override void PrepareToOpenWindow(object context)
		{
			// Rows are hidden first so a reused window drops rows left from an earlier opening.
			if (this.CoinsGO)
			{
				this.CoinsGO.SetActive(false);
			}
			if (this.DiamondGO)
			{
				this.DiamondGO.SetActive(false);
			}
			if (this.ShieldGO)
			{
				this.ShieldGO.SetActive(false);
			}
			// The cast throws unless context is a List<CurrencyAmount>.
			List<CurrencyAmount> currency = (List<CurrencyAmount>)context;
			SoundManager.PlaySFX(SoundModel.Instance.Coins, false);
			foreach (CurrencyAmount currencyAmount in currency)
			{

				if (currencyAmount.ID == CurrencyID.Coins)
				{
					// A matching entry needs both the row and its label assigned in the inspector.
					this.CoinsGO.SetActive(true);
					this.Coins.text = currencyAmount.Value.ToString();
				}
				if (currencyAmount.ID == CurrencyID.Diamonds)
				{
					this.DiamondGO.SetActive(true);
					this.Diamonds.text = currencyAmount.Value.ToString();
				}
				if (currencyAmount.ID == CurrencyID.Shields)
				{
					this.ShieldGO.SetActive(true);
					this.Shield.text = currencyAmount.Value.ToString();
				}
			}

		}
		public override void OnWindowOpened()
		{
			FirebaseManager.LogNewScreen(WindowID.BoughtCurrency.ToString(), FirebaseManager.PuppetScreenClass.Menu);
		}
		private void OnClicked()
		{
			base.CloseWindow();
		}
	}
}
