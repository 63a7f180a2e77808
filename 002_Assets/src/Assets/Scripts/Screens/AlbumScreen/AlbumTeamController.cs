/*
 * Manages the team slots on the album screen. It builds on TeamController and casts every slot to
 * AlbumTeamSlot. It locks slots by player level, opens and closes all slots for a pending card
 * change, places and removes cards, and keeps the campaign's current card pointing at a card still
 * in the team. While the view is shown it follows player level changes, and each removal is saved
 * to the inventory server at once.
 */
#region

using System;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Graphic.Team;
using Assets.Scripts.Graphic.UI;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Facebook.Unity.Settings;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Behaviour;
using strange.extensions.signal.impl;
using UnityEngine;
using Card = Assets.Scripts.Objects.LeveledCards.Card;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

#endregion

namespace Assets.Scripts.Screens.AlbumScreen
{
    public class AlbumTeamController : TeamController
    {
        public CardViewConfig Config;
        /// <summary>
        /// EnableForChange passes this value unchanged to every slot.
        /// </summary>
        private const int AdditionInitialValue = -123456789;

        private readonly Signal<int, CardID> _signalOnTeamChanged = new Signal<int, CardID>();

        /// <summary>
        /// AlbumScreenController listens to this signal with a slot index and the ID that slot held
        /// before the change.
        /// </summary>
        public Signal<int, CardID> SignalOnTeamChanged { get { return _signalOnTeamChanged; } }

        /// <summary>
        /// Subscribes and applies the level locks only when the player is loaded; OnHideView
        /// removes the listener under the same check.
        /// </summary>
        public override void OnShowView(BaseParentViewBehaviour parentView)
        {
            base.OnShowView(parentView);
            if (PlayfabManager.Instance && PlayfabManager.Instance.Player != null)
            {
                PlayfabManager.Instance.Player.SignalOnLevelChanged.AddListener(OnPlayerLevelChange);
                UpdateLockedSlots();
            }
        }

        public override void OnHideView(BaseParentViewBehaviour parentView)
        {
            base.OnHideView(parentView);
            if (PlayfabManager.Instance && PlayfabManager.Instance.Player != null)
            {
                PlayfabManager.Instance.Player.SignalOnLevelChanged.RemoveListener(OnPlayerLevelChange);
            }
        }
        /// <summary>
        /// Undefined is ignored, and only the first slot holding the card is emptied. If the card
        /// was the campaign's current card, a replacement is chosen after the removal, so the
        /// search runs over the slots as they stand after it.
        /// </summary>
        public void RemoveCard(CardID cardToRemove)
        {
            if (cardToRemove == CardID.Undefined)
            {
                return;
            }

            for (int i = 0; i < TeamSlots.Length; i++)
            {
                if (cardToRemove == TeamSlots[i].AttachedCard.LinkedCardID)
                {
                    ((AlbumTeamSlot)TeamSlots[i]).RemoveCardFromSlot();
                    break;
                }
            }

            if (cardToRemove == GlobalData.CampaignGlobalData.CurrentLeveledCardID)
            {
                ChangeSelectedCard();
            }

            InventoryServer.Instance.SavePositions();
        }

        /// <summary>
        /// Applies the locks for the current level through the same path that level changes use.
        /// </summary>
        public void UpdateLockedSlots()
        {
            int playerLevel = PlayfabManager.Instance.Player.Level;
            OnPlayerLevelChange(playerLevel);
        }

        public void OnPlayerLevelChange(int level)
        {
            for (int i = 0; i < TeamSlots.Length; i++)
            {
                ((AlbumTeamSlot)TeamSlots[i]).UpdateLockedSlot(level);
            }
        }

        /// <summary>
        /// Every slot is opened with the same constant.
        /// </summary>
        public void EnableForChange(PlayerClassTag playerClass)
        {
            int signalNumber = AdditionInitialValue;
            for (int i = 0; i < TeamSlots.Length; i++)
            {
                ((AlbumTeamSlot)TeamSlots[i]).EnableForChange(signalNumber);
            }
        }

        public void DisableForChange()
        {
            for (int i = 0; i < TeamSlots.Length; i++)
            {
                ((AlbumTeamSlot)TeamSlots[i]).DisableForChange();
            }
        }

        public void EmptyTeamSlots()
        {
            for (int i = 0; i < TeamSlots.Length; i++)
            {
                ((AlbumTeamSlot)TeamSlots[i]).EmptyTeamSlot();
            }
        }

        /// <summary>
        /// Closes the slots for change first, even when position is out of range. A position
        /// outside 0 to TeamSlots.Length-1, such as 5 with five slots, throws
        /// ArgumentOutOfRangeException. If the replaced card was the campaign's current card, the
        /// new card becomes the current one.
        /// </summary>
        public void ChangeTeamCard(int position, CardID newID)
        {
            DisableForChange();
            CardID previouslyEquippedCard = CardID.Undefined;
            if (position > -1 && position < TeamSlots.Length)
            {
                previouslyEquippedCard = ((AlbumTeamSlot)TeamSlots[position]).AttachedCard.LinkedCardID;
                ((AlbumTeamSlot)TeamSlots[position]).SetNewCard(newID);
            }
            else
            {
                throw new ArgumentOutOfRangeException(nameof(position));
            }

            if (previouslyEquippedCard == GlobalData.CampaignGlobalData.CurrentLeveledCardID)
            {
                CardUtils.SelectCard(newID);
            }

            SoundManager.PlaySFX(SoundModel.Instance.UpgradeBought);
        }

        /// <summary>
        /// Selects the first occupied slot that holds a defined card. When no slot qualifies, it
        /// logs an error and leaves the selection unchanged.
        /// </summary>
        private void ChangeSelectedCard()
        {
            bool selectedChanged = false;
            for (int i = 0; i < TeamSlots.Length; i++)
            {
                if (TeamSlots[i].Occupied && TeamSlots[i].AttachedCard.LinkedCardID != CardID.Undefined)
                {
                    selectedChanged = true;
                    CardUtils.SelectCard(TeamSlots[i].AttachedCard.LinkedCardID);
                    break;
                }
            }

            if (selectedChanged == false)
            {
                Debug.LogError("CANNOT FIND REPLACEMENT FOR SELECTED CARD!");
            }
        }
    }
}
