/*
 * Base pointer handler for aiming an attack from a match card. OnBeginDrag checks the card's owner
 * and controller. When the card is present and its controller is not ReadyForNextTurn, it stores
 * the card in the static itemBeingDragged, shows the owner's arrow and asks player2 to mark the
 * cards that can be attacked. OnDrag aims the arrow at the first hovered card, or at the pointer
 * if none is hovered. OnEndDrag keeps a highlighted drop target as SelectedTargetCard, redraws or
 * resets the arrow and clears every drag indicator. The drag and click handlers are virtual, and
 * ADragCardHandler overrides them for stack drags.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Graphic.Player;
using Assets.Scripts.Graphic.Team;

namespace Assets.Scripts.UI
{
    public class ADragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Static and shared: null when no attack drag is active, and OnDrag and OnEndDrag change
        /// the arrow only while it is set.
        /// </summary>
        public static MatchStatsCard itemBeingDragged;
        Vector3 startPosition;
        Transform startParent;

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            MatchCardController teamSlot = transform.parent.GetComponent<MatchCardController>();
            if (teamSlot != null)
            {
                // Logs which link is missing, either the owner or its controller, and abandons the
                // drag.
                if (teamSlot.owner == null || teamSlot.owner.controller == null)
                {
                    if (teamSlot.owner == null)
                    {
                        Debug.LogError("On Begin Drag missing  owner");
                    }
                    else
                        Debug.LogError("On Begin Drag missing  controller");
                    return;
                }
            }
            if (teamSlot != null && teamSlot.MatchCard != null && !teamSlot.owner.controller.ReadyForNextTurn)
            {
                itemBeingDragged = teamSlot.MatchCard;
                startPosition = transform.position;
                startParent = transform.parent;
                AttackArrow arrow = teamSlot.owner.Arrow;
                arrow?.SetActiveVisual(true);
                // The opponent side is told the attacker's slot index and card, so it can mark
                // valid targets.
                teamSlot.owner.controller.Manager.player2.ShowCardReadyToBeAttacked(teamSlot.owner.SlotIndex, itemBeingDragged);
            }
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            MatchStatsCard stats = null;
            foreach (var item in eventData.hovered)
            {
                MatchCardController teamSlot = item.GetComponent<MatchCardController>();
                if (teamSlot && teamSlot.MatchCard != null)
                {
                    stats = teamSlot.MatchCard;
                    break;
                }
            }
            if (stats != null)
            {
                if (itemBeingDragged != null)
                {
                    // The arrow turns to the hovered card in the positive colour if that card's
                    // controller has HighlightedCard, otherwise in the negative colour.
                    itemBeingDragged.Controller.UpdateArrow(stats, stats.Controller.HighlightedCard ? EffectManager.Instance.ArrowPositiveColor : EffectManager.Instance.ArrowNegativeColor);
                }

            }
            else
            {
                if (itemBeingDragged != null)
                {
                    AttackArrow arrow = itemBeingDragged.Controller.owner.Arrow;
                    // With no card under the pointer, the arrow points at the pointer's world
                    // position in the negative colour.
                    arrow?.SetAttackArrow(Camera.main.ScreenToWorldPoint(eventData.pointerCurrentRaycast.screenPosition), EffectManager.Instance.ArrowNegativeColor);
                }

            }

        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            MatchStatsCard stats = null;

            if (itemBeingDragged != null)
            {
                foreach (var item in eventData.hovered)
                {
                    MatchCardController teamSlot = item.GetComponent<MatchCardController>();
                    if (teamSlot && teamSlot.MatchCard != null)
                    {
                        stats = teamSlot.MatchCard;
                        break;
                    }
                }
                // Only a highlighted card becomes the target. Dropping on an unhighlighted card
                // keeps any earlier SelectedTargetCard, so the arrow is redrawn to that earlier
                // target.
                if (stats != null && stats.Controller.HighlightedCard)
                {
                    itemBeingDragged.SelectedTargetCard = stats;
                }
                if (itemBeingDragged.SelectedTargetCard != null)
                {
                    itemBeingDragged.Controller.UpdateArrow(itemBeingDragged.SelectedTargetCard, EffectManager.Instance.ArrowPositiveColor);
                }
                else
                {
                    // With no target, UpdateArrow is called without arguments.
                    itemBeingDragged.Controller.UpdateArrow();
                }
                itemBeingDragged.Controller.owner.controller.Manager.player2.HideCardReadyToBeAttacked();
                AttackArrow arrow = itemBeingDragged.Controller.owner.Arrow;
                arrow?.SetActiveVisual(false);
                itemBeingDragged = null;
            }


        }



        public virtual void OnPointerClick(PointerEventData pointerEventData)
        {
            // The loop stops at the first hovered controller that holds a card. If none does,
            // teamSlot keeps whatever the last hovered object returned, which can be a controller
            // without a card or null.
            MatchCardController teamSlot = null;
            foreach (var item in pointerEventData.hovered)
            {
                teamSlot = item.GetComponent<MatchCardController>();
                if (teamSlot && teamSlot.MatchCard != null)
                {
                    break;
                }
            }
            if (teamSlot != null)
            {
                teamSlot.SelectCard();
            }
        }

        /// <summary>
        /// The pointer down and up handlers have empty bodies.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
        }

        public void OnPointerUp(PointerEventData eventData)
        {
        }
    }
}
