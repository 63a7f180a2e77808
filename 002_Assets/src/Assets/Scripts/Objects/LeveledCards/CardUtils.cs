/*
 * Reads and changes the player's local card collection through the cached Card and CardData
 * objects, and picks random cards from the preset definitions. Methods that change data edit
 * CardData fields and persist them through GlobalData's LeveledCardsDS, plus HintsDS for the
 * new-card hint. AddCards can defer saving, which lets UnlockAndAddCards save once, send the batch
 * to PlayfabManager and then dispatch CardData's change signal. The random pickers draw from
 * LeveledCardPresets.Instance.CardDefinitions using UnityEngine.Random.
 */
namespace Assets.Scripts.Objects.LeveledCards
{
	using System.Collections.Generic;
    using Assets.Scripts.Data;
    using Assets.Scripts.Data.Cards;
    using Assets.Scripts.Objects.LeveledCards.Presets;
    using Assets.Scripts.Playfab;
    using global::DorlaVia.Server.Playfab;
    using global::DorlaVia.Utils;
    using UnityEngine;

    public class CardUtils
	{

        /// <summary>
        /// A card with no cached entry counts as locked, so IsCardLocked returns true for it.
        /// </summary>
        public static bool IsCardUnlocked(CardID cardID)
        {
            var moastieCard = Card.GetCachedCard(cardID);
            if(moastieCard != null)
            {
                return moastieCard.Unlocked;
            } 
            return false;
        }

        public static bool IsCardLocked(CardID cardID)
        {
            return !IsCardUnlocked(cardID);
        }

        /// <summary>
        /// Resets ownership, level and copy count to their unowned values and saves at once.
        /// Returns false when there is no cached data.
        /// </summary>
        public static bool RemoveCards(CardID cardID)
        {
            var cardData = CardData.GetCachedCardData(cardID);
            if (cardData != null)
            {
                cardData.Level = 0;
                cardData.Owned = false;
                cardData.NumOfCardsOwned = 0;
                GlobalData.LeveledCardsDS.Save();
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// On first acquisition, marks the card owned and, except for the two default cards, flags
        /// it as new and raises the collection hint. Then raises the level to at least 1 and adds
        /// numOfCards to the existing count. With save false nothing is written, hints included,
        /// and the caller must call SaveData.
        /// </summary>
        public static bool AddCards(CardID cardID, int numOfCards, bool save = true)
        {
            var card = Card.GetCachedCard(cardID);
            var cardData = card.Data;
            if (cardData != null)
            {
                if (!cardData.Owned)
                {
                    cardData.Owned = true;

                    if (cardID != CardIDUtils.ToEnum(CardIDUtils.Default) &&
                        cardID != CardIDUtils.ToEnum(CardIDUtils.DefaultSecond))
                    {
                        cardData.NewCard = true;

                        GlobalData.HintsData.NewPlayerInCollection = true;
                        if (save)
                        {
                            GlobalData.HintsDS.Save();
                        }
                    }
                }
                if (cardData.Level < 1)
                {
                    cardData.Level = 1;
                }

                cardData.NumOfCardsOwned += numOfCards;

                if (save)
                {
                    GlobalData.LeveledCardsDS.Save();
                }
                return true;
            }
            return false;
            
        }

        public static void SaveData()
        {
            GlobalData.HintsDS.Save();
            GlobalData.LeveledCardsDS.Save();
        }
        /// <summary>
        /// For each entry, reads whether the card was unowned before AddCards changes it. Newly
        /// owned cards then get their Value incremented after the local add, so the list sent to
        /// PlayfabManager carries one more copy than was added locally. This changes the caller's
        /// CardAmount objects. localOnly skips only the server call; the increment, the save and
        /// the change signal still happen.
        /// </summary>
        public static void UnlockAndAddCards(List<CardAmount> cards, bool localOnly = false){
            for (int i = 0; i < cards.Count; i++)
            {
                var card = cards[i];
                bool countExtraCards = !Card.GetCachedCard(card.CardID).Data.Owned;
                AddCards(card.CardID, card.Value, false);
                if (countExtraCards)
                {
                    cards[i].Value++;
                }
            }
            if (!localOnly)
            {
                PlayfabManager.Instance.AddCard(cards);
            }
            SaveData();
            CardData.SignalNotifyChange.Dispatch();
        }


        /// <summary>
        /// Sets the copy count outright instead of adding to it, and refuses cards that are not
        /// unlocked. Unlike AddCards, it marks a first-owned card as new without touching the hint
        /// flag, and it always saves.
        /// </summary>
        public static bool SetCards(CardID cardID, int numOfCards)
        {
            var card = Card.GetCachedCard(cardID);
            var cardData = card.Data;
            if (cardData != null)
            {
                if (!card.Unlocked)
                {
                    return false;
                }

                if (!cardData.Owned)
                {
                    cardData.Owned = true;
                    cardData.NewCard = true;
                }
                if (cardData.Level < 1)
                {
                    cardData.Level = 1;
                }

                cardData.NumOfCardsOwned = numOfCards;

                GlobalData.LeveledCardsDS.Save();
                return true;
            }
            return false;

        }

        /// <summary>
        /// Only owned cards can be selected. The choice is saved locally first, then reported to
        /// InventoryServer.
        /// </summary>
        public static bool SelectCard(CardID cardID)
        {
            if (CardData.GetCachedCardData(cardID).Owned)
            {
                GlobalData.CampaignGlobalData.CurrentLeveledCardID = cardID;
                GlobalData.CampaignGlobalDS.Save();
                InventoryServer.Instance.UpdateSelectedCard(cardID);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns a uniformly random unlocked card of the rarity, or CardID.Undefined when the
        /// definitions are missing or none match. includeLockedCards only has an effect for Epic:
        /// every Epic definition, locked or not, is collected as a fallback, used only when no
        /// unlocked Epic exists.
        /// </summary>
        public static CardID GetCardWithRarity(PlayerRarityTag rarity, bool includeLockedCards = false)
		{
            var cardIDsLocked = new List<CardID>();

            var cardIDs = new List<CardID>();
			var cardDefs = LeveledCardPresets.Instance.CardDefinitions;
			if(cardDefs != null)
			{
				for(var i = 0; i < cardDefs.Length; i++)
				{
					var cardDef = cardDefs[i];
					var card = Card.GetCachedCard(cardDef.ID);
					if(card != null && card.Unlocked)
					{
						if(cardDef.Rarity == rarity)
						{
							cardIDs.Add(cardDef.ID);
						}
					}
					if (includeLockedCards && rarity == PlayerRarityTag.Epic && cardDef.Rarity == rarity)
					{
                        cardIDsLocked.Add(cardDef.ID);
                    }
                }
			}
			else
			{
				return CardID.Undefined;
			}

			if (cardIDs.Count <= 0)
            {
                if (rarity == PlayerRarityTag.Epic && includeLockedCards)
                {
                   CardID stone_hearted = cardIDsLocked[Random.Range(0, cardIDsLocked.Count)];
                   return stone_hearted;
                }
                else
                {
                    return CardID.Undefined;
                }
            }
            // UnityEngine.Random.Range with int arguments excludes the upper bound, so the index
            // stays inside the list.
            return cardIDs[Random.Range(0, cardIDs.Count)];


        }

        /// <summary>
        /// Returns the owned cards of the rarity in definition order, or an empty array when the
        /// definitions are missing.
        /// </summary>
        public static CardID[] GetCardOwnedWithRarity(PlayerRarityTag rarity)
        {
            var cardIDs = new List<CardID>();
            var cardDefs = LeveledCardPresets.Instance.CardDefinitions;
            if(cardDefs != null)
            {
                for(var i = 0; i < cardDefs.Length; i++)
                {
                    var cardDef = cardDefs[i];
                    var card = Card.GetCachedCard(cardDef.ID);
                    if(card != null && card.Data.Owned)
                    {
                        if (cardDef.Rarity == rarity)
                        {
                            cardIDs.Add(cardDef.ID);
                        }
                    }
                }
            }
            else
            {
                return cardIDs.ToArray();
            }
            return cardIDs.ToArray();
        }
        
        
        /// <summary>
        /// Draws from all definitions, ignoring lock and ownership state.
        /// </summary>
        public static CardID GetRandomCard()
        {
            var cardDefs = LeveledCardPresets.Instance.CardDefinitions;
            if (cardDefs != null)
            {
                return cardDefs[Random.Range(0, cardDefs.Length)].ID;
            }
            return CardID.Undefined;      
        }
        
        /// <summary>
        /// Fills every element with distinct IDs, redrawing whenever a draw duplicates an earlier
        /// one. i advances only after a unique draw, so the array must not be longer than the
        /// number of distinct definition IDs.
        /// </summary>
        public static void GetRandomCards(ref CardID[] cardIDs)
        {
            var cardDefs = LeveledCardPresets.Instance.CardDefinitions;
            if (cardIDs != null && cardDefs != null)
            {
                for (int i = 0; i < cardIDs.Length;)
                {
                    CardID newCardId = cardDefs[Random.Range(0, cardDefs.Length)].ID;
                    bool hasSame = false;


                    for (int j = 0; j < i; j++)
                    {
                        if (newCardId == cardIDs[j])
                        {
                            hasSame = true;
                            break;
                        }
                    }

                    if (!hasSame)
                    {
                        cardIDs[i] = newCardId;
                        i++;
                    }
                }
            }        
        }
        

        public static int GetNumOfOccupiedTeamSlots()
        {
            return GlobalData.CampaignGlobalData.GetNumCardsInPlayerTeam();
        }
    }
}
