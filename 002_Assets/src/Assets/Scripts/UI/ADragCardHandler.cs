/*
 * Handles dragging a card from a stack slot onto one of its controller's active slots. OnBeginDrag
 * starts only if the controller is not ReadyForNextTurn and the slot holds a card. It records the
 * card and its slot in static fields, highlights the empty active slots and lifts the card above
 * its siblings at 1.25 scale. OnDrag makes the card follow the pointer. OnEndDrag hit-tests the
 * mouse against each active slot, snaps the card back into its own slot and asks the controller to
 * move it if a usable slot was hit. A click opens card details once that feature is unlocked.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.Data;
using DorlaVia.Utils;

namespace Assets.Scripts.UI
{
    public class ADragCardHandler : ADragHandler
    {


        /// <summary>
        /// Static, so only one card drag is tracked at a time; null means no drag is in progress.
        /// </summary>
        public static MatchCardController ctrlItemBeingDragged;
        public static LevelTeamSlot itemParenSlot;


        Color defaultColor = new Color(0, 1f, 0.09f, 0.565f);
        Color NotToAttack = new Color(1, 0, 0.09f, 0.565f);
        public override void OnBeginDrag(PointerEventData eventData)
        {
            MatchCardController teamSlot = transform.parent.GetComponent<MatchCardController>();
            // Once the controller is ready for the next turn, no drag starts and
            // ctrlItemBeingDragged stays null, so OnDrag ignores the drag and OnEndDrag only
            // re-enables raycasts.
            if (teamSlot.owner.controller.ReadyForNextTurn)
            {
                teamSlot = null;
                return;
            }
            Image stackImage = this.gameObject.GetComponent<Image>();
            if (stackImage)
            {
                // Turning off raycasts on this image lets pointer hits reach the slots underneath
                // while dragging.
                stackImage.raycastTarget = false;
            }
            if (teamSlot != null && teamSlot.MatchCard != null)
            {
                ctrlItemBeingDragged = teamSlot;
                itemParenSlot = teamSlot.owner;
                itemParenSlot.controller.HighLightEmptyActiveSlots(true);
                // The card is reparented to the owner's grandparent and made the last sibling so
                // it is drawn above the other slots.
                teamSlot.transform.parent = teamSlot.owner.transform.parent.parent;
                teamSlot.transform.SetAsLastSibling();
                // The card is placed at the pointer's screen position converted through
                // Camera.main.
                teamSlot.transform.position = Camera.main.ScreenToWorldPoint(eventData.pointerCurrentRaycast.screenPosition);
                teamSlot.transform.localScale = Vector3.one * 1.25f;
            }
        }

        public override void OnDrag(PointerEventData eventData)
        {
            if (ctrlItemBeingDragged == null) return;
            bool matchCard = false;
            string strDebug = "Overlaping: ";
            foreach (var item in eventData.hovered)
            {
                LevelTeamSlot parentSlot = item.GetComponent<LevelTeamSlot>();
                
                if (parentSlot && parentSlot != itemParenSlot && parentSlot.controller == itemParenSlot.controller)
                {
                    if (parentSlot.AttachedCard != null && parentSlot.AttachedCard.LinkedCardID == 0)
                    {
                        matchCard = true;
                        break;
                    }
                }
                strDebug += " " + item.name;
            }
            ctrlItemBeingDragged.transform.position = Camera.main.ScreenToWorldPoint(eventData.pointerCurrentRaycast.screenPosition);
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            if (ctrlItemBeingDragged == null)
            {
                Image idleImage = this.gameObject.GetComponent<Image>();
                if (idleImage)
                {
                    idleImage.raycastTarget = true;
                }
                return;
            }
            LevelTeamSlot parentSlot = null;
            // Takes the first active slot whose rectangle contains the mouse and stops there. The
            // slot is used only if it is empty or its attached card has LinkedCardID 0; the
            // Occupied check comes first, so AttachedCard is not read on an empty slot.
            foreach (var item in itemParenSlot.controller.ActiveCardsSlots)
            {
                RectTransform rect = item.GetComponent<RectTransform>();
                bool result = RectTransformUtility.RectangleContainsScreenPoint(rect, Input.mousePosition, eventData.pressEventCamera);
                if (result)
                {
                    if (!item.Occupied || item.AttachedCard.LinkedCardID == 0)
                    {
                        parentSlot = item;
                    }
                    else
                    {
                        Debug.LogError("Kurvaaaa");
                    }

                    break;
                }
            }
            // The card always returns to its original slot at scale 2 first; any change of slot is
            // left to MoveFromStackToActive.
            ctrlItemBeingDragged.transform.parent = itemParenSlot.transform;
            ctrlItemBeingDragged.transform.position = itemParenSlot.transform.position;
            ctrlItemBeingDragged.transform.localScale = Vector3.one * 2;
            itemParenSlot.controller.HighLightEmptyActiveSlots(false);
            Image stackImage = this.gameObject.GetComponent<Image>();
            if (stackImage)
            {
                stackImage.raycastTarget = true;
            }
            // The turn lock is checked again at drop time, since it can change during the drag.
            if (parentSlot && !itemParenSlot.controller.ReadyForNextTurn)
            {
                itemParenSlot.controller.MoveFromStackToActive(itemParenSlot, parentSlot);

            }
            // Clearing the static field ends the drag for every handler.
            ctrlItemBeingDragged = null;
        }

        public override void OnPointerClick(PointerEventData pointerEventData)
        {
            // A tap opens card details only when UnlockedCardDetail reports true.
            if (GlobalData.ApplicationDataLoaded.UnlockedCardDetail())
            {
                MatchCardController cardController = transform.parent.GetComponent<MatchCardController>();
                if (cardController)
                {
                    cardController.StackClicked();
                }
            }
        }




    }
}
