/*
 * Fills an album with card views split into a found group and a locked group. On enable it
 * subscribes to the album filter, and each filter update shows a loading popup and rebuilds the
 * state. The rebuild sorts the cached cards into owned cards not already in the team, locked
 * cards, and locked hero cards that stay hidden, then grows a pool of spawned card bases to fit.
 * After sorting both lists, a coroutine links pool entries to cards across several frames, parents
 * them under the matching group, applies the filter's visibility and hides the popup.
 * AttachedCards holds owned cards first, followed by locked cards.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DG.Tweening;
using DorlaVia.EditorUtils.EditorAttributes;
using DorlaVia.I2Utils;
using DorlaVia.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.AlbumScreen
{
    public class AlbumCardsStack : MonoBehaviour
    {
        /// <summary>
        /// Owned cards are parented under the first transform and locked cards under the second.
        /// </summary>
        public Transform FoundCardsLayoutGroup, LockedCardsLayoutGroup;

        public PlayerOriginTag OriginTag = PlayerOriginTag.General;

        [Space(5)]
        public I2TermSelector OriginName;
        public I2.Loc.Localize OriginText;

        public CardViewConfig Config;

        /// <summary>
        /// A pool of spawned card views that is reused between rebuilds and only grows; DeleteCards
        /// empties it.
        /// </summary>
        public List<BaseCardController> AttachedCards { get; private set; } = new List<BaseCardController>();

        public AlbumScreenController album;

        public GameObject LoadingPopUp;

        /// <summary>
        /// The localized origin text is set only when a Localize component is assigned, but the
        /// filter subscription always happens and needs album set.
        /// </summary>
        private void OnEnable()
        {
            if (OriginText != null)
            {
                OriginText.SetTerm(OriginName.Term);
            }
            album.Filter.FilterUpdated.AddListener(OnFilterUpdated);
        }

        private void OnDisable()
        {
            album.Filter.FilterUpdated.RemoveListener(OnFilterUpdated);
        }

        private void OnFilterUpdated(FilterBase filter)
        {
            UpdateCardsState();
        }

        /// <summary>
        /// The popup stays visible until LinkCardsCoroutine finishes on a later frame.
        /// </summary>
        public void UpdateCardsState()
        {
            LoadingPopUp.SetActive(true);
            InitializeCardsState();
        }

        private void RefreshCardsState()
        {
            List<Card> ownedCards = new List<Card>();
            List<Card> lockedCards = new List<Card>();
            List<Card> hideCards = new List<Card>();

            List<CardID> tempCards = Singleton<LeveledCardPresets>.Instance.GetAllAvailableCardIDs();

            foreach (var onlineCardData in tempCards)
            {
                var card = Card.GetCachedCard(onlineCardData);

                if (card == null)
                {
                    continue;
                }

                var cardData = card.Data;


                if (cardData.Owned)
                {
                    ownedCards.Add(card);
                }
                else
                {
                    if (IsHideWhenLocked(card))
                    {
                        hideCards.Add(card);
                    }
                    else
                    {
                        lockedCards.Add(card);
                    }
                }

            }



            SpawnCardBase(tempCards, ownedCards, lockedCards);
            ownedCards.Sort(CompareCardDescedinglyByLevelBeforeRarity);
            lockedCards.Sort(CompareCardByDescedinglyAviableAscendinglyBeforeRarity);


            StartCoroutine(LinkCardsCoroutine(ownedCards, lockedCards, hideCards));
        }

        /// <summary>
        /// Owned cards whose ID the team controller returns a card for are left out, so cards
        /// already in the team are not listed again.
        /// </summary>
        private void InitializeCardsState()
        {
            List<Card> ownedCards = new List<Card>();
            List<Card> lockedCards = new List<Card>();
            List<Card> hideCards = new List<Card>();

            List<CardID> tempCards = Singleton<LeveledCardPresets>.Instance.GetAllAvailableCardIDs();

            foreach (var onlineCardData in tempCards)
            {
                var card = Card.GetCachedCard(onlineCardData);

                if (card == null)
                {
                    continue;
                }

                var cardData = card.Data;


                if (cardData.Owned)
                {
                    if (album.TeamController.GetCardFromTeam(onlineCardData) == null)
                    {
                        ownedCards.Add(card);
                    }
                }
                else
                {
                    if (IsHideWhenLocked(card))
                    {
                        hideCards.Add(card);
                    }
                    else
                    {
                        lockedCards.Add(card);
                    }
                }

            }



            // The pool is sized before sorting; only the counts matter here, and the cardIDs
            // argument is not read.
            SpawnCardBase(tempCards, ownedCards, lockedCards);
            ownedCards.Sort(CompareCardDescedinglyByLevelBeforeRarity);
            lockedCards.Sort(CompareCardByDescedinglyAviableAscendinglyBeforeRarity);


            StartCoroutine(LinkCardsCoroutine(ownedCards, lockedCards, hideCards));
        }

        /// <summary>
        /// Links cards into pool slots by index, owned cards first and then locked cards offset by
        /// the owned count; hidden cards get no slot. Only the first owned-plus-locked entries are
        /// relinked, and any further pool entries keep their previous state.
        /// </summary>
        private IEnumerator LinkCardsCoroutine(List<Card> ownedCards, List<Card> lockedCards, List<Card> hideCards)
        {
            for (int i = 0; i < ownedCards.Count; i++)
            {
                AttachedCards[i].LinkCard(ownedCards[i].ID, CardPlace.Album);
                AttachedCards[i].transform.SetParent(FoundCardsLayoutGroup, false);
                // Yields after index 0, 6, 12 and so on, so linking a large album is spread over
                // several frames.
                if (i % 6 == 0)
                {
                    yield return null;
                }
            }

            for (int i = 0; i < lockedCards.Count; i++)
            {
                AttachedCards[i + ownedCards.Count].LinkCard(lockedCards[i].ID, CardPlace.Album);
                AttachedCards[i + ownedCards.Count].transform.SetParent(LockedCardsLayoutGroup, false);
                if (i % 6 == 0)
                {
                    yield return null;
                }
            }

            // Canvases are enabled only after every card is linked, and each card is then shown or
            // hidden by the filter.
            for (int i = 0; i < ownedCards.Count + lockedCards.Count; i++)
            {
                AttachedCards[i].View.canvas.enabled = true;
                AttachedCards[i].gameObject.SetActive(album.Filter.CanShowCard(AttachedCards[i].LinkedCardID));
            }

            LoadingPopUp.SetActive(false);
        }

        public void SpawnCardBase(List<CardID> cardIDs, List<Card> ownedCards, List<Card> lockedCards)
        {
            // This is negative when the pool is already large enough, which the check below
            // covers; for example, 10 cards with 7 attached spawns 3.
            int numOfAddtionalSpawns = (ownedCards.Count + lockedCards.Count) - AttachedCards.Count;

            if (AttachedCards.Count < ownedCards.Count + lockedCards.Count)
            {
                for (int i = 0; i < numOfAddtionalSpawns; i++)
                {
                    var cardBase = Singleton<LeveledCardPresets>.Instance.SpawnCardBase<BaseCardController>(Config);
                    cardBase.config = Config;
                    AttachedCards.Add(cardBase);
                }
            }
        }

        /// <summary>
        /// Hides, unlinks and returns every pooled view to LeveledCardPresets, then empties the
        /// pool.
        /// </summary>
        public void DeleteCards()
        {
            if (AttachedCards != null)
            {
                for (int i = 0; i < AttachedCards.Count; i++)
                {
                    AttachedCards[i].View.canvas.enabled = false;
                    AttachedCards[i].UnLinkCard();
                    Singleton<LeveledCardPresets>.Instance.DespawnCardBase(AttachedCards[i].transform);
                }
                AttachedCards.Clear();
            }

        }

        /// <summary>
        /// Sums Level - 1 over the owned linked cards, so a level-4 card adds 3; missing or unowned
        /// data adds nothing.
        /// </summary>
        public int GetNumOfUpgrades()
        {
            var count = 0;

            for (int i = 0; i < AttachedCards.Count; i++)
            {
                var cardData = CardData.GetCachedCardData(AttachedCards[i].LinkedCardID);

                if (cardData == null || !cardData.Owned)
                    continue;

                count += cardData.Level - 1;
            }

            return count;
        }


        /// <summary>
        /// Only hero-rarity cards are hidden while locked.
        /// </summary>
        private bool IsHideWhenLocked(Card card)
        {
            if (card.Definition.Rarity == PlayerRarityTag.Hero)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Higher GetLevelWithRaritySum comes first, and ties are broken by higher rarity first.
        /// </summary>
        private int CompareCardDescedinglyByLevelBeforeRarity(Card a, Card b)
        {
            int value = b.GetLevelWithRaritySum().CompareTo(a.GetLevelWithRaritySum());

            if (value == 0)
            {
                value = b.Definition.Rarity.CompareTo(a.Definition.Rarity);
            }

            return value;
        }
        private int CompareCardDescedinglyByRarityBeforeAviable(Card a, Card b)
        {
            int value = b.Definition.Rarity.CompareTo(a.Definition.Rarity);

            if (value == 0)
            {
                value = b.Definition.AvailableFromArena.CompareTo(a.Definition.AvailableFromArena);
            }

            return value;
        }
        private int CompareCardDescedinglyByLevelBeforeRarirty(Card a, Card b)
        {
            int value = b.GetLevelWithRaritySum().CompareTo(a.GetLevelWithRaritySum());

            if (value == 0)
            {
                value = b.Definition.Rarity.CompareTo(a.Definition.Rarity);
            }

            return value;
        }

        /// <summary>
        /// Despite the name, this sorts ascending by AvailableFromArena, with ties broken by
        /// ascending rarity, so cards from earlier arenas lead.
        /// </summary>
        private int CompareCardByDescedinglyAviableAscendinglyBeforeRarity(Card a, Card b)
        {
            int value = a.Definition.AvailableFromArena.CompareTo(b.Definition.AvailableFromArena);

            if (value == 0)
            {
                value = a.Definition.Rarity.CompareTo(b.Definition.Rarity);
            }

            return value;
        }

    }

}
