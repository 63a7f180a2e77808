/*
 * A window where the player picks one owned card to request from the clan. On open, it keeps the
 * cards that are owned and whose rarity bit is set in the clan level's filter flags. It spawns any
 * extra card controllers it needs and lays the cards out in per-rarity sections, hiding the empty
 * ones, then shows the request limits for that level. Clicking a card selects it, clears the
 * previous selection and shows the Request button. Request sends a donation request for the
 * selected card, marks the cached donations dirty and closes the window, while Close despawns all
 * cards back to the pool first.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Clan
{
	public class ClanRequestCardWindowController : WindowControllerExtended
	{
		[Space(10f)]
		
		public ScrollRect BaseScroll;
		public Transform CommonArea;
		public GameObject CommonTitle;
		public Transform RareArea;
		public GameObject RareTitle;
		public Transform EpicArea;
		public GameObject EpicTitle;
		public Transform LegendaryArea;
		public GameObject LegendaryTitle;
		public Button Close;
		public Button Request;

		[Header("Limits")] public ClanCardLimitsDisplay RequestLimits;
		public CardViewConfig Config;
		
		/// <summary>
		/// Stays null until a card is clicked. The Request button is hidden while it is null.
		/// </summary>
		private BaseCardController _selected;
		
		private List<Objects.LeveledCards.Card> _commonCards;
		private List<Objects.LeveledCards.Card> _rareCards;
		private List<Objects.LeveledCards.Card> _epicCards;
		private List<Objects.LeveledCards.Card> _legendaryCards;

		/// <summary>
		/// The card controllers in use, filled in rarity order. Each section gets its own unbroken
		/// slice of this list.
		/// </summary>
		public List<BaseCardController> AttachedCards { get; private set; }

		/// <summary>
		/// Clearing the selection and the request flag before redrawing makes each opening start
		/// fresh and allows one new request.
		/// </summary>
		public override void PrepareToOpenWindow(object context)
		{
			_selected = null;
			requested = false;
			RedrawContent();
		}

		/// <summary>
		/// The card click signal is reached through the type, so the listener is removed again in
		/// HideWindow so that a closed window stops reacting to clicks.
		/// </summary>
		protected override void ShowWindow()
		{
			base.ShowWindow();

			BaseCardController.SignalOnCardClick.AddListener(SelectedCard);

			if (Close)
			{
				Close.onClick.AddListener(OnCloseClick);
			}

			if (Request)
				Request.onClick.AddListener(OnRequestClick);
		}

		protected override void HideWindow()
		{
			BaseCardController.SignalOnCardClick.RemoveListener(SelectedCard);

			if (Close)
			{
				Close.onClick.RemoveListener(OnCloseClick);
			}

			if (Request)
				Request.onClick.RemoveListener(OnRequestClick);
		}

		private void RedrawContent()
		{
			ClanData clan = ClanPlayFab.Instance.Clan;
			ClanDefinitionAndData def = GlobalData.ClanDefinition;
			int clanLevel = clan.ClanLevel;
			// Starts from the controllers already under the window, so a window reopened after a
			// request reuses its cards instead of spawning a full new set.
			AttachedCards = GetComponentsInChildren<BaseCardController>().ToList();

			// Bit n of the flags allows the rarity whose enum value is n.
			int raritiesFlags = def.GetRequestRarityFilterFlagsAtClanLevel(clanLevel);
			
			RedrawCards(raritiesFlags);

			if (RequestLimits != null)
			{
				var limits = def.GetRequestLimitsByClanLevel(clanLevel);
				RequestLimits.Initialize(limits);
			}
		}

		private void RedrawCards(int flags)
		{
			var cachedCardIDs = LeveledCardPresets.Instance.GetAllAvailableCardIDs();

			cachedCardIDs = cachedCardIDs.FindAll(x => {
				var card = Objects.LeveledCards.Card.GetCachedCard(x);
				// Example: for a rarity whose enum value is 2, the mask is 1 << 2 = 4. With flags
				// 5 (bits 0 and 2), 4 & 5 = 4, so the card is kept.
				return card.Data.Owned && ((1 << (int) card.Definition.Rarity) & flags) != 0;
			});
			// The pool only grows. With 3 attached controllers and 8 filtered cards, 5 are
			// spawned; any surplus controllers are left as they are.
			if (AttachedCards.Count < cachedCardIDs.Count)
			{
				int need = cachedCardIDs.Count- AttachedCards.Count;
				for (int i = 0; i < need; i++)
				{
					BaseCardController card = LeveledCardPresets.Instance.SpawnCardBase<BaseCardController>(Config);
					card.config = Config;
					AttachedCards.Add(card);
				}
			}
			
			_commonCards = new List<Objects.LeveledCards.Card>();
			_rareCards = new List<Objects.LeveledCards.Card>();
			_epicCards = new List<Objects.LeveledCards.Card>();
			_legendaryCards = new List<Objects.LeveledCards.Card>();
			foreach (CardID cardID in cachedCardIDs)
			{
				var card = Objects.LeveledCards.Card.GetCachedCard(cardID);
				// A rarity outside these four still counts toward the spawn total but is not
				// placed in any section.
				switch (card.Definition.Rarity)
				{
					case PlayerRarityTag.Common:
						_commonCards.Add(card);
						break;
					case PlayerRarityTag.Rare:
						_rareCards.Add(card);
						break;
					case PlayerRarityTag.Epic:
						_epicCards.Add(card);
						break;
					case PlayerRarityTag.Legendary:
						_legendaryCards.Add(card);
						break;
				}
			}

			// The running index gives each section the next slice. With 3 common and 2 rare cards,
			// common uses slots 0 to 2 and rare uses slots 3 and 4.
			int index = 0;
			index = SetCardsInRarirty(_commonCards, CommonArea, CommonTitle, index);
			index = SetCardsInRarirty(_rareCards, RareArea, RareTitle, index);
			index = SetCardsInRarirty(_epicCards, EpicArea, EpicTitle, index);
			index = SetCardsInRarirty(_legendaryCards, LegendaryArea, LegendaryTitle, index);
		}

		private void SetScrollPos()
		{
			if (BaseScroll)
			{
				// In a ScrollRect a vertical normalized position of 1 is the top.
				BaseScroll.verticalNormalizedPosition = 1;
			}
		}

		private void SelectedCard(BaseCardController select)
		{
			// Deselecting the previous card keeps at most one card selected.
			if (_selected != null)
			{
				_selected.DeselectCard();
			}
			_selected = select;
			
			if (Request)
			{
				Request.gameObject.SetActive(_selected != null);
			}
		}

		private int SetCardsInRarirty(List<Objects.LeveledCards.Card> rarityCards, Transform area, GameObject title, int startIndex)
		{
			bool haveCard = false;
			int newEndIndex = startIndex;
			if (rarityCards != null && rarityCards.Count > 0)
			{
				haveCard = true;
				// Sorted by AvailableFromArena in descending order, so cards from later arenas
				// come first.
				rarityCards.Sort((Objects.LeveledCards.Card a, Objects.LeveledCards.Card b) => b.Definition.AvailableFromArena.CompareTo(a.Definition.AvailableFromArena));
				for (int i = 0; i < rarityCards.Count; i++)
				{
					int totalIndex = startIndex + i;
					AttachedCards[totalIndex].LinkCard(rarityCards[i].ID, CardPlace.Clan);
					AttachedCards[totalIndex].transform.SetParent(area, false);
					AttachedCards[totalIndex].gameObject.layer = 28;
					// The canvas is turned back on here because RemoveCards turns it off when
					// cards are despawned.
					AttachedCards[totalIndex].View.canvas.enabled = true;
				}
				newEndIndex = startIndex + rarityCards.Count;
			}
			if (Request)
			{
				Request.gameObject.SetActive(_selected != null);
			}
			// A rarity with no cards hides both its area and its title.
			if (area != null)
			{
				area.gameObject.SetActive(haveCard);
			}
			if (title != null)
			{
				title.SetActive(haveCard);
			}
			return newEndIndex;
		}

		private void OnCloseClick()
		{
			RemoveCards();
			this.CloseWindow();
		}
		
		/// <summary>
		/// Reverses the layout: each controller's canvas is hidden, its card is unlinked and it is
		/// returned under the pool object.
		/// </summary>
		public void RemoveCards()
		{
			for (int i = 0; i < this.AttachedCards.Count; i++)
			{
				this.AttachedCards[i].View.canvas.enabled = false;
				this.AttachedCards[i].UnLinkCard();
				LeveledCardPresets.Instance.DespawnCardBase(this.AttachedCards[i].transform, LeveledCardPresets.Instance.objectPool.transform);
			}
		}

		private bool requested;
		private void OnRequestClick()
		{
			// Guards against repeated clicks; the flag is reset on open, so only one request is
			// allowed per opening of the window.
			if(requested)
				return;
			requested = true;
			// The button is only visible once a card is selected, so _selected is set whenever
			// this line runs.
			ClanPlayFab.Instance.ClanDonationRequest(_selected.LinkedCardID.ToStringID(), ClanPlayFab.Instance.Clan.ClanID);
			GlobalData.ClanDefinition.donationsCached.SetDirty(true);
			// Unlike OnCloseClick, the cards are not despawned here. They remain under the window
			// and are picked up again by RedrawContent on the next open.
			CloseWindow();
		}
	}
}
