/*
 * Wraps one card ID with its preset definition and its cached data, and shares one Card per ID
 * through a static cache. The constructor subscribes to the data's OnDataChanged, so both data
 * changes and Discount changes reach listeners through OnPlayerChange. Static helpers build and
 * split save IDs of the form id_*stars.
 */
using System.Collections.Generic;
using System.Text;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.Player;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Objects.LeveledCards
{
    public class Card : ICard<CardID>, ICard
    {
        public bool JustUnlockedFlag;

        public delegate void LockChangeAction();

        public event LockChangeAction OnLockChanged;

        public delegate void PlayerChangeAction(Card player, CardChangeType changeType);

        public event PlayerChangeAction OnPlayerChange;
        
        private PlayerLockState _lockedState;

        private float _discount;

        /// <summary>
        /// A shared buffer, emptied at the start of each GetPlayerSaveID call.
        /// </summary>
        static private StringBuilder _strBuilder = new StringBuilder(30);

        private static Dictionary<string, Card> _cachedPlayers;

        public Card(CardID cardID)
        {
            ID = cardID;
            _discount = 0;

            JustUnlockedFlag = false;

            // The definition and data are fetched once per Card and kept for its lifetime.
            Definition = Singleton<LeveledCardPresets>.Instance.GetCardDefinition(ID);
            Data = CardData.GetCachedCardData(cardID);
            Data.OnDataChanged += OnPlayerDataChange;
        }

        public CardID ID { get; private set; }
        public CardDefinition Definition { get; private set; }
        public CardData Data { get; private set; }

        public PlayerLockState LockedState
        {
            get { return _lockedState; }
            protected set { _lockedState = value; }
        }

        public bool IsUnlocked()
        {
            return _lockedState == PlayerLockState.Unlocked;
        }


        public float Discount
        {
            get { return _discount; }
            set
            {
                _discount = value;
                DispatchPlayerChange(CardChangeType.Discount);
            }
        }

        /// <summary>
        /// An owned card always counts as unlocked. Otherwise the card unlocks once the player's
        /// ActualLeague reaches the definition's AvailableFromArena, so arena 3 needs league 3 or
        /// higher.
        /// </summary>
        public bool Unlocked
        {
            get
            {
                int crown = PlayfabManager.Instance.Crowns;
                if (Data.Owned)
                {
                    return true;
                }
            
                return Definition.AvailableFromArena <= PlayfabManager.Instance.Player.ActualLeague;
            }
        }

        public string StringID
        {
            get { return ID.ToString(); }
        }

        public ICardDef IDefinition
        {
            get { return Definition; }
        }

        public ICardData IData
        {
            get { return Data; }
        }

        private void OnPlayerDataChange(CardData cardData, CardChangeType changeType)
        {
            DispatchPlayerChange(changeType);
        }

        private void DispatchPlayerChange(CardChangeType changeType)
        {
            if (OnPlayerChange != null)
            {
                OnPlayerChange(this, changeType);
            }
        }


        /// <summary>
        /// For "abc" and 3 stars this builds "abc_*3".
        /// </summary>
        public static string GetPlayerSaveID(string playerID, int stars)
        {
            _strBuilder.Length = 0;
            _strBuilder.Append(playerID);
            _strBuilder.Append("_*");
            _strBuilder.Append(stars);
            return _strBuilder.ToString();
        }

        /// <summary>
        /// Reverses GetPlayerSaveID for a one-digit star count: it drops the last three characters
        /// and parses the last one, so "abc_*3" gives base "abc" and stars 3. It returns false only
        /// when that last character is not a digit, and basePlayerID is set either way.
        /// </summary>
        public static bool GetBasePlayerID(string playerID, out string basePlayerID, out int stars)
        {
            basePlayerID = playerID.Substring(0, playerID.Length - 3);
            if (!int.TryParse(playerID.Substring(playerID.Length - 1, 1), out stars))
            {
                return false;
            }

            return true;
        }

        public int GetQuality()
        {
            int quality = 0;

            return quality;
        }

        /// <summary>
        /// Creates the dictionary on first use and builds a Card only for keys not seen yet. Every
        /// later call with the same key returns the same instance, along with its subscribers.
        /// </summary>
        public static Card GetCachedCard(string basePlayerID)
        {
            if (_cachedPlayers == null)
            {
                _cachedPlayers = new Dictionary<string, Card>();
            }

            Card player;
            if (_cachedPlayers.ContainsKey(basePlayerID))
            {
                _cachedPlayers.TryGetValue(basePlayerID, out player);
                return player;
            }

            player = new Card(CardIDUtils.ToEnum(basePlayerID));
            _cachedPlayers[basePlayerID] = player;

            return player;
        }

        public static Card GetCachedCard(CardID cardID)
        {
            return GetCachedCard(CardIDUtils.ToStringID(cardID));
        }

        /// <summary>
        /// Adds the card's level to the base level of its rarity, as given by
        /// LeveledCardPresets.BaseLevelRarity.
        /// </summary>
        public int GetLevelWithRaritySum()
        {
            int sum = Data.Level + LeveledCardPresets.BaseLevelRarity(Definition.Rarity);

            return sum;
        }
        
        /// <summary>
        /// Empties the card cache so that later lookups build new Card objects; withData, true by
        /// default, also empties the CardData cache.
        /// </summary>
        public static void ClearCatchedCard(bool withData = true)
        {
            if (_cachedPlayers != null)
            {
                _cachedPlayers.Clear();
            }

            if (withData)
            {
                CardData.ClearCatchedData();
            }
        }
    }
}
