/*
 * Scrolls the album list to the first card in NewCards when the attached button is pressed, then
 * selects that card. The button listener and the CardData new-state-cancel handler are attached in
 * OnEnable and detached in OnDisable. Each cancel drops the first entry of NewCards and hides the
 * object once the list is empty.
 */
#region

using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.ExtensionMethods;
using UnityEngine;
using UnityEngine.UI;
using Card = Assets.Scripts.Objects.LeveledCards.Card;

#endregion

namespace Assets.Scripts.Screens.AlbumScreen
{
    [RequireComponent(typeof(Button))]
    public class AlbumSelectedCardScroller : MonoBehaviour
    {
        public float ScrollSpeed = 80f;
        public float DistanceToStop = 10;

        public ScrollRect Scroller;
        public RectTransform ContentPanel;
        public CardController CardToScrollTo;
        public List<CardController> NewCards;

        private Button _button;

        /// <summary>
        /// Awake runs before OnEnable, so the button is cached before the listener is attached to
        /// it.
        /// </summary>
        private void Awake()
        {
            _button = GetComponent<Button>();
        }

        void OnEnable()
        {
            _button.onClick.AddListener(ScrollToObject);
            CardData.OnNewStateCancle += OnNewStateCancle;
        }

        void OnDisable()
        {
            _button.onClick.RemoveListener(ScrollToObject);
            CardData.OnNewStateCancle -= OnNewStateCancle;
        }

        public void SetNewCards(List<CardController> newCards)
        {
            // A null or empty list hides the hint and leaves NewCards as it was.
            if (newCards == null || newCards.Count == 0)
            {
                gameObject.SetActive(false);
                return;
            }

            // The list is kept by reference, so removals in OnNewStateCancle also change the
            // caller's list.
            NewCards = newCards;
            
        }

        private void ScrollToObject()
        {
            CardToScrollTo = NewCards[0];

            if (CardToScrollTo == null)
            {
                return;
            }

            RectTransform selectedCard = CardToScrollTo.GetComponent<RectTransform>();
            
            // Forces a layout pass so the positions read below match the current layout.
            Canvas.ForceUpdateCanvases();
            
            // The target is the distance from the content panel to the card in the scroller's
            // local space, with its y shifted by 0.7 of the card's height; only y is replaced in
            // the content's anchored position.
            Vector2 scrollRectPos = (Vector2)Scroller.transform.InverseTransformPoint(ContentPanel.position) - (Vector2)Scroller.transform.InverseTransformPoint(selectedCard.position);
            StartCoroutine(ScrollTowardsTheCard(ContentPanel.anchoredPosition.WithY(scrollRectPos.y - 0.7f*selectedCard.rect.height), CardToScrollTo));
        }

        /// <summary>
        /// Moves at ScrollSpeed units per second, about 1.3 units a frame at 80 and 60 fps, until
        /// within DistanceToStop of the target or until the scroller passes below its bottom. The
        /// start is nudged to 0.1 so an already overscrolled view does not end the loop at once.
        /// The card is selected either way.
        /// </summary>
        private  IEnumerator ScrollTowardsTheCard(Vector2 to, CardController selectedCard)
        {
            if (Scroller.verticalNormalizedPosition < 0)
            {
                Scroller.verticalNormalizedPosition = 0.1f;
            }
            while (Vector2.Distance(ContentPanel.anchoredPosition, to) > DistanceToStop)
            {
                if (Scroller.verticalNormalizedPosition < 0)
                {
                    break;
                }
                ContentPanel.anchoredPosition = Vector2.MoveTowards(ContentPanel.anchoredPosition, to,ScrollSpeed*Time.deltaTime);
                yield return null;
            }

            selectedCard.SelectCard();
        }

        private void OnNewStateCancle(CardData data)
        {
            NewCards.RemoveAt(0);
            if (NewCards.Count == 0)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
