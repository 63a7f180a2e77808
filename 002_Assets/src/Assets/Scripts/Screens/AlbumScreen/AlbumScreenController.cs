/*
 * Drives the album screen, where the player browses owned cards in stacks and moves them into or
 * out of the team slots. Listeners for card clicks, card actions, team changes and card data
 * changes are attached in ShowScreen and detached in HideScreen, so the handlers below only react
 * while the screen is shown. A click stores the card in _cardToChange and opens the team slots for
 * it. A later team change or Select action places that card through OnTeamCardChanged, which
 * relinks the album entry to the card leaving the team and then clears the pending card.
 * RefreshScreen rebuilds the team slots, the stack states and the filter list whenever card data
 * changes or the inventory loads.
 */
using System.Collections.Generic;
using System.Linq;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Graphic.Navigation;
using Assets.Scripts.Graphic.Team;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Tutorial;
using DG.Tweening;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using Social.Sharing;
using UnityEngine;
using UnityEngine.UI;
using Card = Assets.Scripts.Objects.LeveledCards.Card;

namespace Assets.Scripts.Screens.AlbumScreen
{
    public class AlbumScreenController : PuppetBaseScreenController
    {
        [Header("References")]
        public AlbumTeamController             TeamController;
        public AlbumSelectedCardScroller       NewCardHintArrow;
        public Button                          GetMoreCardsButton;
        public Button                          InfoButton;
        public Button                          ShareDeckButton;
        public GameObject                      InfoBubble;
        public List<AlbumCardsStack>           CardStacks;
        public FilterManager                   Filter;

        [Header("Tutorial")]
        public TutorialAlbumController AlbumController;
        public TutorialTask            Tutorial1;
        public TutorialTask            Tutorial2;

        public GameObject RootObject;
        public CanvasGroup CG;

        /// <summary>
        /// The card shown as selected; it is deselected when a different card is clicked and
        /// cleared when an album card opens its upgrade view.
        /// </summary>
        private BaseCardController _lastClickedCard;
        /// <summary>
        /// The card waiting to be placed into a team slot; it is set on every click and cleared
        /// once OnTeamCardChanged has placed it.
        /// </summary>
        private BaseCardController _cardToChange;
        private CardID tutorialSecurityCardId;
        /// <summary>
        /// Mirrors whether InfoBubble is active, because OnInfoClick toggles this flag rather than
        /// reading the object's state.
        /// </summary>
        private bool _infoBubbleShowing;

        /// <summary>
        /// Resets per-visit state and subscribes the handlers. Each AddListener here has a matching
        /// RemoveListener in HideScreen; without that match the handler would stay attached after
        /// the screen is hidden.
        /// </summary>
        protected override void ShowScreen()
        {
            base.ShowScreen();
            _infoBubbleShowing = false;
            _lastClickedCard = null;
            BaseCardController.SignalOnCardClick.AddListener(OnCardClick);
            BaseCardController.SignalOnCardAction.AddListener(OnCardAction);
            TeamController.SignalOnTeamChanged.AddListener(OnTeamCardChanged);
            CardData.SignalNotifyChange.AddListener(RefreshScreen);

            // Each button is optional, and unassigned buttons are skipped here and in HideScreen
            // alike.
            if (GetMoreCardsButton != null)
            {
                GetMoreCardsButton.onClick.AddListener(OnGetMoreCardsClick);
            }

            if (InfoButton)
            {
                InfoButton.onClick.AddListener(OnInfoClick);
            }

            if (ShareDeckButton)
            {
                ShareDeckButton.onClick.AddListener(OnShareClicked);
            }
        }

        protected override void HideScreen()
        {
            base.HideScreen();
            BaseCardController.SignalOnCardClick.RemoveListener(OnCardClick);
            BaseCardController.SignalOnCardAction.RemoveListener(OnCardAction);
            TeamController.SignalOnTeamChanged.RemoveListener(OnTeamCardChanged);
            CardData.SignalNotifyChange.RemoveListener(RefreshScreen);

            if (GetMoreCardsButton != null)
            {
                GetMoreCardsButton.onClick.RemoveListener(OnGetMoreCardsClick);
            }

            if (InfoButton)
            {
                InfoButton.onClick.RemoveListener(OnInfoClick);
            }

            if (ShareDeckButton)
            {
                ShareDeckButton.onClick.RemoveListener(OnShareClicked);
            }
        }

        /// <summary>
        /// After the base handling, Back always returns to the main screen.
        /// </summary>
        public override void HandleBackKeyPress()
        {
            base.HandleBackKeyPress();
            ScreenMgr.ChangeScreen(ScreenUtils.ToStringID(ScreenID.Main));
        }

        private void Start()
        {
            FillNewCardHintArrow();
        }

        /// <summary>
        /// Fades the canvas group from transparent to opaque over 0.3 seconds with DOTween, then
        /// refreshes every card view so the screen opens with current data.
        /// </summary>
        public override void PrepareScreen(object[] list)
        {
            if (CG)
            {
                CG.alpha = 0;
                DOTween.To(() => CG.alpha, x => CG.alpha = x, 1, 0.3f);
            }
            
            RefreshScreen();
        }
        
        /// <summary>
        /// param is cast directly to CardID or int, so each event must be sent with that type.
        /// Whatever the event, stopPropagation is set to true.
        /// </summary>
        public override void HandleGameEvent(string eventID, out bool stopPropagation, object param = null)
        {
            // from Upgrade Screen signal to refresh slot from gamedata
            if (eventID == UpgradeCardController.PropagationEventName && param != null)
            {
                // The upgrade screen passes the upgraded card's ID. Its album entry is relinked,
                // with a null lookup ignored by UpdateCardState, and its team slot is updated.
                CardID toUpdate = (CardID) param;
                UpdateCardState(GetCardFromStacks(toUpdate));
                TeamController.UpdateSlot(toUpdate);
            }
            
            // for tutorial purpouse
            else if (eventID == AddPlayerToSlotTutorial.AddPlayerSlotTutID && param != null)
            {
                // Only step 1 of the add-player tutorial acts here: it selects the album card with
                // the DefaultSecond ID.
                int passedParam = (int) param;
                if (passedParam == 1)
                {
                    GetCardFromStacks(CardIDUtils.ToEnum(CardIDUtils.DefaultSecond)).SelectCard();
                }
            }
            
            // upgrade player window tuorial
            else if (eventID == UpgradePlayerTutorial.UpgradePlayerTutID && param != null)
            {
                int passedParam = (int) param;
                if (passedParam == 1)
                {
                    // The default card may sit in the team or in the album, so the team is checked
                    // first and the stacks are the fallback.
                    BaseCardController bc = TeamController.GetCardFromTeam(CardIDUtils.ToEnum(CardIDUtils.Default));
                    if (bc == null)
                    {
                        bc = GetCardFromStacks(CardIDUtils.ToEnum(CardIDUtils.Default));
                    }
                    
                    bc.SelectCard();
                }
            }
            
            stopPropagation = true;
        }
        
        /// <summary>
        /// Called when the screen is prepared, on every CardData change and after the inventory
        /// loads. Filter.Data receives every card of every stack, flattened in stack order; for
        /// example, stacks holding 3 and 4 cards give a list of 7.
        /// </summary>
        public void RefreshScreen()
        {
            TeamController.UpdateSlots();

            for (int i = 0; i < CardStacks.Count; i++)
            {
                CardStacks[i].UpdateCardsState();
            }
            Filter.Data = CardStacks.SelectMany(stack => stack.AttachedCards).ToList();

            FillNewCardHintArrow();
        }

        /// <summary>
        /// Linear search over all stacks. It returns the first controller whose LinkedCardID
        /// matches, or null when none does.
        /// </summary>
        public BaseCardController GetCardFromStacks(CardID cardToFind)
        {
            for (int i = 0; i < CardStacks.Count; i++)
            {
                for (int j = 0; j < CardStacks[i].AttachedCards.Count; j++)
                {
                    var cardController = CardStacks[i].AttachedCards[j];
                    if (cardController.LinkedCardID == cardToFind)
                    {
                        return cardController;
                    }
                }
            }

            return null;
        }

        private void FillNewCardHintArrow()
        {
        }

        /// <summary>
        /// Relinks the controller with the album as its place; null is ignored.
        /// </summary>
        private void UpdateCardState(BaseCardController card)
        {
            if (card != null)
            {
                card.LinkSelf(CardPlace.Album);
            }
        }

        /// <summary>
        /// Any slot highlighting left from an earlier pending card is turned off first. Slots are
        /// then opened for the clicked card's class only if the card has cached data and is not
        /// already in the team, so clicking a team card leaves them closed. The clicked card
        /// becomes both the selected card and the pending card, even when it is already in the
        /// team.
        /// </summary>
        private void OnCardClick(BaseCardController cardController)
        {
            if (_cardToChange != null)
            {
                TeamController.DisableForChange();
            }

            Card cardValueToCheck = Card.GetCachedCard(cardController.LinkedCardID);
            if (cardValueToCheck != null && !cardController.IsInTeam())
            {
                TeamController.EnableForChange(cardValueToCheck.Definition.ClassTag);
            }

            if (_lastClickedCard != null && _lastClickedCard != cardController)
            {
                _lastClickedCard.DeselectCard();
            }

            _lastClickedCard = cardController;
            _cardToChange = cardController;
        }

        /// <summary>
        /// Select places the pending card at team position 0. The card being replaced is the one
        /// TeamController.GetCardFromTeam(0) returns, or Undefined when there is none.
        /// </summary>
        private void OnCardAction(BaseCardController cardController, CardController.CardAction cardAction)
        {
            if (cardAction == CardController.CardAction.Select)
            {
                Card card = Card.GetCachedCard(cardController.LinkedCardID);
                if (_cardToChange != null && card != null)
                {
                    BaseCardController teamCard = TeamController.GetCardFromTeam(0);
                    OnTeamCardChanged(0, teamCard != null ? teamCard.LinkedCardID : CardID.Undefined);
                }
            }
            
            // Opening the upgrade view from an album card closes the slots for change and clears
            // the selection.
            if (cardAction == CardController.CardAction.ShowUpgrade)
            {
                if (cardController.Place == CardPlace.Album)
                {
                    
                    TeamController.DisableForChange();
                    if (_lastClickedCard)
                    {
                        _lastClickedCard.DeselectCard();
                        _lastClickedCard = null;
                    }
                    
                }
            }

            // Remove takes the card out of its team slot, restores its album entry, and then
            // unlinks the player from the controller that raised the action.
            if (cardAction == CardController.CardAction.Remove)
            {
                TeamController.RemoveCard(cardController.LinkedCardID);
                RenewCardInAlbum(cardController.LinkedCardID);
                cardController.UnlinkPlayer();
            }
        }

        /// <summary>
        /// Order matters here. RenewCardInAlbum still needs _cardToChange to find the album entry
        /// of the card entering the team, so that field is cleared only afterwards.
        /// </summary>
        private void OnTeamCardChanged(int index, CardID previousCardInSlot)
        {
            TeamController.ChangeTeamCard(index, _cardToChange.LinkedCardID);
            RenewCardInAlbum(previousCardInSlot);
            _cardToChange = null;
        }

        /// <summary>
        /// While a card is pending, the album entry that showed it is relinked to the card leaving
        /// the team, so the two swap places. Otherwise the entry already showing cardToRenew is
        /// reset. Undefined, as for an empty slot, changes nothing.
        /// </summary>
        private void RenewCardInAlbum(CardID cardToRenew)
        {
            if (cardToRenew != CardID.Undefined)
            {
                BaseCardController card;
                if (_cardToChange != null)
                {
                    card = GetCardFromStacks(_cardToChange.LinkedCardID);
                }
                else
                {
                    card = GetCardFromStacks(cardToRenew);
                }

                if (card != null)
                {
                    card.InTeam = false;
                    card.LinkCard(cardToRenew);
                }
            }
        }

        /// <summary>
        /// Opens the upgrade window for the default card, looking in the team first and in the
        /// album stacks second.
        /// </summary>
        private void OnUpgradePlayerCallback(WindowDetail wd, object context)
        {
            BaseCardController card = TeamController.GetCardFromTeam(CardIDUtils.ToEnum(CardIDUtils.Default));
            if (card == null)
            {
                card = GetCardFromStacks(CardIDUtils.ToEnum(CardIDUtils.Default));
            }

            card.OpenUpgradeWindow();
        }

        /// <summary>
        /// The inventory listener added here is removed in OnScreenClosing, which also saves card
        /// positions to the inventory server.
        /// </summary>
        public override void OnScreenReady()
        {
            base.OnScreenReady();
            AlbumController.InitializeTutorial(this);
            PlayfabManager.Instance.SignalOnInventoryLoaded.AddListener(RefreshScreen);
        }

        public override void OnScreenClosing()
        {
            base.OnScreenClosing();
            PlayfabManager.Instance.SignalOnInventoryLoaded.RemoveListener(RefreshScreen);
            InventoryServer.Instance.SavePositions();
        }

        public override void OnScreenFocusChange(bool hasFocus)
        {
            base.OnScreenFocusChange(hasFocus);
            if (hasFocus)
            {
                // The album tutorial restarts on refocus only at exactly one multiplayer win, with
                // tutorial 4 played and 4b not yet started. Every refocus is logged as a menu
                // screen view.
                if (GlobalData.StatsData.MatchesWonMultiplayer == 1 && GlobalData.HintsData.AlbumTutorial4Played && !GlobalData.HintsData.AlbumTutorial4bStarted)
                {
                    AlbumController.InitializeTutorial(this);
                }
                FirebaseManager.LogNewScreen( ScreenID.Album.ToString(), FirebaseManager.PuppetScreenClass.Menu);
            }
        }

        /// <summary>
        /// Marks tutorial 2 as played and simulates a click on the tutorial card in the team.
        /// </summary>
        public void TutorialAlbumBtnWindowCallback(WindowReturnData windowReturnData)
        {
            GlobalData.HintsData.AlbumTutorial2Played = true;
            TeamController.GetCardFromTeam(CardIDUtils.ToEnum(CardIDUtils.DefaultTutorial)).View.OnClickEvent.Invoke();
        }
        
        internal void TutorialAlbumBtnWindowCallbackClose(WindowReturnData obj)
        {
            // Marks tutorial 4b as completed and hands the tutorial on to the navigation bar's
            // home button.
            GlobalData.HintsData.TutorialCompleted(new List<string>()
            {
                nameof(GlobalData.HintsData.AlbumTutorial4bPlayed)
            }, true);
            FindObjectOfType<NavigationBarController>().TutorialOnHomeClicked();
        }

        public void OnGetMoreCardsClick()
        {
            WindowExt.ShowShop();
        }

        public void OnInfoClick()
        {
            // Toggles the bubble and the flag together; nothing happens when no bubble is
            // assigned.
            if (InfoBubble != null)
            {
                _infoBubbleShowing = !_infoBubbleShowing;
                InfoBubble.gameObject.SetActive(_infoBubbleShowing);
            }
        }

        public void OnShareClicked()
        {
            Singleton<ShadowDeckSharingManager>.Instance.ShareCurrentDeck();
        }

        public void DeactivateInfoWindowFlag()
        {
            // Resets only the flag, not the bubble; after this call, the next OnInfoClick shows
            // the bubble.
            _infoBubbleShowing = false;
        }
    }
}
