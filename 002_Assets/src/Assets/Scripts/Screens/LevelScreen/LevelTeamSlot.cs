/*
 * Manages one card slot on the level screen. It spawns a pooled card object under its Slot
 * transform, links match stats to it and points the card's controller back at this slot, or clears
 * the slot and returns the card to the pool. The two SetSlot overloads form the main path: the
 * CardID version builds a MatchStatsCard against the opposing player controller and hands it on.
 * The stats version then either spawns and sets up a card or, when the slot is locked or given
 * null, resets it. The Locked and Occupied flags decide whether a card may be placed and whether
 * its switch count is reset.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Graphic.Team;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Utils;
using strange.extensions.signal.impl;
using System;
using System.Collections;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen
{
    public class LevelTeamSlot : TeamSlot
    {
        public int SlotIndex;
        public bool Locked;
        public TextMeshProUGUI LevelText;
        public GameObject lockObject;
        public LevelTeamController controller;

        /// <summary>
        /// Both signals get the same cardEvent listener whenever SetSlot is called with a non-null
        /// callback.
        /// </summary>
        public Signal<int, object> SignalOnCardSelected { get; } = new Signal<int, object>();
        public Signal<int, object> SignalOnCardKilled { get; } = new Signal<int, object>();

        private Action<int> _cardEvent;
        
        public GameObject DestroyAnim;
        public AttackArrow Arrow;
        public RectTransform Slot;
        public bool InStack;


        public override void InitializeSlot()
        {
            if (AttachedCard == null)
            {
                Debug.LogError("NotAttached");
            }
        }

        public void Lock(bool lockSlot)
        {
            if (lockObject)
            {
                lockObject.SetActive(lockSlot);
            }

            Locked = lockSlot;
        }

        public void MoveCardTo(LevelTeamSlot slot)
        {
            // A move happens only when this slot holds a linked card and the target is empty;
            // otherwise nothing changes. The stats are read before this slot is cleared and its
            // card pooled, and the target spawns its own card object from them, keeping the
            // target's InStack setting.
            if(AttachedCard != null && AttachedCard.LinkedCardID != CardID.Undefined && slot.AttachedCard == null)
            {
               var card = AttachedCard.MatchCard;
               SetSlot(CardID.Undefined, 0, null);
               DespawnItemToPool();
               slot.SetSlot(card, null, slot.InStack);
            }
        }

        public void AnimDestroy()
        {
            if (DestroyAnim)
            {
                DestroyAnim.SetActive(true);
                // Invoke finds the method by its name string, so this must match
                // DeactivateAnimDestroy; it hides the effect after 0.7 seconds.
                Invoke("DeactivateAnimDestroy", 0.7f);
            }
        }

        void DeactivateAnimDestroy()
        {
            DestroyAnim.SetActive(false);
        }

        /// <summary>
        /// Spawns only when no card is attached, so repeated SetSlot calls reuse the existing card
        /// object.
        /// </summary>
        void SpawnItemToSlot()
        {
            if (AttachedCard == null)
            {
                var spawned = LeveledCardPresets.Instance.SpawnCardBase<MatchCardController>(controller.Manager.Config, Slot);
                spawned.transform.localPosition = new Vector3(0, 0, 0);
                spawned.config = controller.Manager.Config;
                AttachedCard = spawned;
            }
        }

        /// <summary>
        /// Undoes SetSlot's display setup before pooling: sorting override off, canvas hidden and
        /// scale back from 2,2,1 to 1,1,1. AttachedCard must be non-null on entry and is null
        /// afterwards.
        /// </summary>
        public void DespawnItemToPool()
        {
            if (Arrow)
            {
                Arrow.HideArrow();
            }
            
            AttachedCard.transform.GetComponent<Canvas>().overrideSorting = false;
            AttachedCard.View.canvas.enabled = false;
            
            AttachedCard.gameObject.transform.localScale = new Vector3(1, 1, 1);
            LeveledCardPresets.Instance.DespawnCardBase(AttachedCard.transform, LeveledCardPresets.Instance.objectPool.transform);
            AttachedCard = null;
        }
        
        public void SetSlot(MatchStatsCard statsCard, Action<int, object> cardEvent = null, bool IsInStack = false)
        {
            // A locked slot refuses any card. It clears through the CardID overload and pools the
            // card object only if it is active in the hierarchy.
            if (Locked || statsCard == null)
            {
                SetSlot(CardID.Undefined, 0, null);
                if (AttachedCard != null && AttachedCard.gameObject.activeInHierarchy)
                {
                    DespawnItemToPool();
                }

                return;
            }

            SpawnItemToSlot();

            AttachedCard.LinkCard(statsCard.card, CardPlace.Level);
            AttachedCard.View.canvas.enabled = true;

            AttachedCard.SetupDrag(IsInStack);
            AttachedCard.InStack = IsInStack;

            // Cards shown in a level slot are doubled in size; DespawnItemToPool restores scale 1.
            AttachedCard.transform.localScale = new Vector3(2, 2, 1);

            AttachedCard.MatchCard = statsCard;
            // Two-way link: the stats can reach their controller, and the controller knows its
            // owner slot.
            statsCard.Controller = AttachedCard as MatchCardController;
            AttachedCard.DeselectCard();

            var matchController = AttachedCard.GetComponent<MatchCardController>();
            if (matchController != null)
            {
                matchController.InMatch = true;
                matchController.Place = CardPlace.Level;
                matchController.owner = this;
                matchController.SetupAnimator();
                if (cardEvent != null)
                {
                    SignalOnCardSelected.AddListener(cardEvent);
                    SignalOnCardKilled.AddListener(cardEvent);
                }
                AttachedCard.UpdateView(statsCard.card);
                AttachedCard.UpdateMatchCardData(statsCard);
            }
            else
            {
                // When the spawned object has no MatchCardController, setup is deferred to the
                // coroutine, but Occupied is still set at once below.
                StartCoroutine(FixAddController(cardEvent, statsCard));
                Debug.LogError("Missing controler after spawn");
            }

            Occupied = true;
        }

        /// <summary>
        /// Polls once per frame until the component appears, then repeats the setup from SetSlot's
        /// normal branch.
        /// </summary>
        public IEnumerator FixAddController(Action<int, object> cardEvent, MatchStatsCard statsCard)
        {
            
            var matchCard  = AttachedCard.GetComponent<MatchCardController>();
            
            while (matchCard == null)
            {
                yield return null;
                Debug.LogError("Missing controler after spawn waiting on him");
                matchCard = AttachedCard.GetComponent<MatchCardController>();
            }
            matchCard.InMatch = true;
            matchCard.Place = CardPlace.Level;
            matchCard.owner = this;
            matchCard.SetupAnimator();
            if (cardEvent != null)
            {
                SignalOnCardSelected.AddListener(cardEvent);
                SignalOnCardKilled.AddListener(cardEvent);
            }

            AttachedCard.UpdateView(statsCard.card);
            AttachedCard.UpdateMatchCardData(statsCard);
        }
        
        public void SetSlot(CardID cardID, int level, Action<int, object> cardEvent = null, string name = "", int abilityIndex = 0, bool IsInStack = false)
        {
            // Undefined empties the slot. The card object is unlinked and loses drag but stays
            // attached; only the stats overload or MoveCardTo return it to the pool.
            if (cardID == CardID.Undefined)
            {
                if (AttachedCard != null)
                {
                    AttachedCard.UnlinkPlayer();
                    AttachedCard.RemoveDrag();
                    AttachedCard.UnLinkCard();

                }
                
                Occupied = false;
            }
            else
            {
                // The opponent is whichever of player1 and player2 is not this slot's controller;
                // for example, if controller is player2, player1 is picked.
                var otherController = controller.Manager.player1 != controller ? controller.Manager.player1 : controller.Manager.player2;
                MatchStatsCard statsCard = new MatchStatsCard(cardID, level, controller, otherController, name, abilityIndex);
                SetSlot(statsCard, cardEvent, IsInStack);
            }
        }

        internal bool IsHaveSwitchsLeft()
        {
            return GetSwitchsLeft() > 0;
        }

        internal int GetSwitchsLeft()
        {
            // Returns 0 when no stats are linked; AttachedCard itself must be non-null.
            return AttachedCard.MatchCard != null ? AttachedCard.MatchCard.SwitchLeft : 0;
        }

        public void SetLocked(int level)
        {
            if (LevelText)
            {
                // For example, level 5 shows "5" on the locked slot.
                LevelText.text = level.ToString();
            }
            Lock(true);
        }

        internal void ResetSwitch()
        {
            // Resets only when the slot is occupied and stats are linked.
            if (Occupied && AttachedCard.MatchCard != null)
            {
                AttachedCard.MatchCard.ResetSwitch();
            }
        }
    }
}
