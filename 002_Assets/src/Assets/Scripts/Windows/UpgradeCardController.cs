/*
 * Shows one card's details and lets the player upgrade it with coins, open the evolve or promote
 * windows, use or remove the card in a deck, and share it. PrepareToOpenWindow unpacks an
 * UpgradeCardInfoWrapper into fields and calls UpdateScreen. UpdateScreen runs UpdateWindow, which
 * reads the cached card and sets the ownership, card-count and max-level flags, and then
 * UpdateButton, which shows or hides controls from those flags. An upgrade spends coins locally,
 * opens the upgraded pop-up, sends the upgrade to the server, and then raises the local level and
 * card count before redrawing. The pop-up close callbacks read the level back from card data and
 * redraw again.
 */
using System.Collections;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.AlbumScreen;
using Assets.Scripts.UI;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Tutorial;
using I2.Loc;
using DorlaVia.Saving;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using Social.Sharing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Windows.Extensions;


namespace Assets.Scripts.Windows
{
    public class UpgradeCardController : WindowControllerExtended
    {
        /// <summary>
        /// Sent with the upgraded card's ID through SendGameEvent at the end of every successful
        /// upgrade.
        /// </summary>
        public static string PropagationEventName = "CardUpgraded";
        //upgrade crad screen
        [Space(10)] public CardDetailController CardDetail;

        public CardID CardID;

        public CurrencyDisplay UpdatePrice;

        public Button Upgradebutton;
        public Button CloseButton;
        public Button UseButton;
        public Button RemoveButton;
        public Button ShareButton;

        public GameObject HintUpgrade;

        public CardProgressLabel InGameProgressLabel;
        public CardProgressLabel ProgressLabel;

        public Image LockImage;
        
        public Image DisablingImage;

        public AbilityDisplay ActiveAbility;

        public Localize Description;

        public TutorialArrowController Arrow;

        public BaseCardController cardController;
        
        public ProfileDisplayInWindow Profile;

        /// <summary>
        /// Holds the enabled text colour taken from the evolve or promote text, so it can be put
        /// back after the text was greyed with DisbleEvolve. It stays Color.clear until a colour
        /// other than DisbleEvolve has been seen.
        /// </summary>
        private Color _activeEvolve = Color.clear;
        
        /// <summary>
        /// The level this window displays. It comes from the context and, after an upgrade, evolve
        /// or promote, is reset from _currentCard.Data.Level.
        /// </summary>
        private int _level = 1;

        [Header("Evolve")] public Button EvolveButton;

        public GameObject HintEvolve;
        public TextMeshProUGUI EvolveText;

        public CardDetailInfoDisplaySwitchObject EvolveDisplay;

        [Header("Promote")] public Button PromoteButton;

        public GameObject HintPromote;
        public TextMeshProUGUI PromoteText;

        public TutorialAlbumController albumController;

        public Color DisbleEvolve;

        /// <summary>
        /// UpdateWindow writes _owned, _enoughCards, _maxLevel and _cardsForNextUpgrade.
        /// UpdateButton, OnUpgradeButtonClick and the coroutine read them, so UpdateWindow must run
        /// first, and UpdateScreen keeps that order.
        /// </summary>
        private bool _owned;
        private Objects.LeveledCards.Card _currentCard;
        private bool _enoughCards;
        /// <summary>
        /// Recomputed only in UpdateButton, and only when the window is in the album and
        /// Upgradebutton exists.
        /// </summary>
        private long _coinPrice;
        private bool _maxLevel;
        private int _cardsForNextUpgrade;
        /// <summary>
        /// Set once per opening from the screen that is current at that moment. It decides whether
        /// upgrading, evolving and sharing are offered at all.
        /// </summary>
        private bool _inAlbum;

        /// <summary>
        /// Each listener added here has a matching RemoveListener in HideWindow, so showing the
        /// window again does not stack duplicate click handlers.
        /// </summary>
        protected override void ShowWindow()
        {
            base.ShowWindow();
            if (Upgradebutton != null)
            {
                Upgradebutton.onClick.AddListener(OnUpgradeButtonClick);
            }

            if (UseButton != null)
            {
                UseButton.onClick.AddListener(UseCard);
            }

            if (RemoveButton != null)
            {
                RemoveButton.onClick.AddListener(RemoveCard);
            }

            if (CloseButton != null)
            {
                CloseButton.onClick.AddListener(CloseWindow);
            }

            if (EvolveButton != null)
            {
                EvolveButton.onClick.AddListener(OpenEvolve);
            }

            if (PromoteButton != null)
            {
                PromoteButton.onClick.AddListener(OpenPromote);
            }

            if (ShareButton != null)
            {
                ShareButton.onClick.AddListener(OnShareClicked);
            }
        }

        protected override void HideWindow()
        {
            base.HideWindow();
            if (Upgradebutton != null)
            {
                Upgradebutton.onClick.RemoveListener(OnUpgradeButtonClick);
            }

            if (UseButton != null)
            {
                UseButton.onClick.RemoveListener(UseCard);
            }

            if (RemoveButton != null)
            {
                RemoveButton.onClick.RemoveListener(RemoveCard);
            }

            if (CloseButton != null)
            {
                CloseButton.onClick.RemoveListener(CloseWindow);
            }

            if (EvolveButton != null)
            {
                EvolveButton.onClick.RemoveListener(OpenEvolve);
            }

            if (PromoteButton != null)
            {
                PromoteButton.onClick.RemoveListener(OpenPromote);
            }

            if (ShareButton != null)
            {
                ShareButton.onClick.RemoveListener(OnShareClicked);
            }
        }

        /// <summary>
        /// Marks the three album tutorial keys as completed and saves the hints data. It then runs
        /// the same upgrade path as a button click.
        /// </summary>
        public void TutorialAlbumBtnWindowCallback(WindowReturnData windowReturnData)
        {
            GlobalData.HintsData.TutorialCompleted(
                new System.Collections.Generic.List<string>()
                {
                    "AlbumTutorial1Played",
                    "AlbumTutorial2Played",
                    "AlbumTutorial3Played",
                }, true);
            GlobalData.HintsData.Save();
            OnUpgradeButtonClick();
        }

        /// <summary>
        /// Context object for PrepareToOpenWindow. An empty AltName means the localized card name
        /// is used. IsInGameCard switches the label to level-based display and hides sharing. Level
        /// must be at least 1 for sharing.
        /// </summary>
        public class UpgradeCardInfoWrapper
        {
            public CardID LinkedCardID;
            public string AltName = string.Empty;
            public int Level;

            public int NumOfUpgrades;

            public BaseCardController Controller;

            public bool IsInGameCard;
            public int SelectedAbility;

            public UpgradeCardInfoWrapper(CardID linkedCard, bool isInGameCard, int level, string altName,
                int selectedAbility,
                BaseCardController controller = null, int numOfUpgrades = 0)
            {
                LinkedCardID = linkedCard;
                IsInGameCard = isInGameCard;

                NumOfUpgrades = numOfUpgrades;
                AltName = altName;
                SelectedAbility = selectedAbility;
                Controller = controller;
                Level = level;
            }
        }

        private UpgradeCardInfoWrapper _cardInfo;

        /// <summary>
        /// Perpare to open window, prepare and set variables.
        /// </summary>
        public override void PrepareToOpenWindow(object context)
        {
            // With a null context the window keeps whatever card, controller and level it showed
            // before.
            if (context == null)
            {
                return;
            }

            // Any context of another type makes this cast throw InvalidCastException.
            _cardInfo = (UpgradeCardInfoWrapper)context;

            CardID = _cardInfo.LinkedCardID;
            cardController = _cardInfo.Controller;
            _level = _cardInfo.Level;

            // Read here rather than during each redraw, so a screen change while the window is
            // open does not change the flag.
            _inAlbum = ScreenMgr.CurrentScreenID == Core.View.Screen.ScreenIDs.ALBUM_SCREEN;

            if (CardDetail)
            {
                // Label state is reset before UpdateScreen so DisplayCard starts from a clean
                // label set.
                CardDetail.ResetShowLabels();
            }

            UpdateScreen();
        }

        public override void OnWindowOpened()
        {
            base.OnWindowOpened();
            // albumController is used without a null check, so it must be assigned on this window.
            albumController.InitializeTutorial(this);
            FirebaseManager.LogNewScreen(WindowID.PlayerUpgraded, FirebaseManager.PuppetScreenClass.Menu);
        }

        public override void HandleGameEvent(string eventID, out bool stopPropagation, object param = null)
        {
            // The tutorial event triggers an upgrade only when param is the boxed int 1. A non-int
            // param makes the cast throw. Handling the event stops propagation, while every other
            // event passes on.
            if (eventID == UpgradePlayerTutorial.UpgradePlayerTutID && param != null && (int)param == 1)
            {
                OnUpgradeButtonClick();
                stopPropagation = true;
                return;
            }

            stopPropagation = false;
        }

        private void UpdateScreen()
        {
            UpdateWindow();
            UpdateButton();
        }

        private void UseCard()
        {
            if (cardController != null)
            {
                SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
                cardController.UseCard();
                CloseWindow();
            }
        }

        private void RemoveCard()
        {
            if (cardController != null)
            {
                SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
                cardController.RemoveCard();
                CloseWindow();
            }
        }

        private void UpdateWindow()
        {
            // Skipped in edit mode, where the card cache and screen manager are not in use.
            if (!Application.isPlaying)
            {
                return;
            }

            // If the cache returns null, the flag fields keep their previous values and only the
            // Description block below runs.
            _currentCard = Objects.LeveledCards.Card.GetCachedCard(CardID);

            bool canShowHelpers = false;
            if (CardDetail)
            {
                if (_currentCard != null)
                {
                    _owned = _currentCard.Data.Owned;
                    // The cards needed for the level after the displayed one. For example, at
                    // _level 3 this asks for level 4, and _enoughCards is true when
                    // NumOfCardsOwned is at least that count.
                    _cardsForNextUpgrade = CardUpgradeConstants.GetNeededCardsForLevelUpgrade(_level + 1);
                    _enoughCards = _currentCard.Data.NumOfCardsOwned >= _cardsForNextUpgrade;
                    // The same max-level result is written to both CardDetail and the field, so
                    // the detail view and the buttons agree.
                    CardDetail.MaxLevel = _maxLevel = !CardUpgradeConstants.IsUpgradable(CardID);
                    
                    UpdateLabels();

                    // Upgrade helpers appear only for an owned album card that has enough cards
                    // and is below max level.
                    canShowHelpers = _owned && _enoughCards && !_maxLevel && _inAlbum;

                    CardDetail.DisplayCard(CardID, _level, _cardInfo.AltName, _cardInfo.SelectedAbility, _cardInfo,
                        canShowHelpers);
                    if (ShareButton != null)
                    {
                        ShareButton.gameObject.SetActive(CanShowShareButton());
                    }
                }
            }

            if (ActiveAbility && _currentCard != null)
            {
                ActiveAbility.SetUp(_currentCard, this, _level, canShowHelpers, _cardInfo.SelectedAbility);
            }

            if (Description)
            {
                // Builds the localization term from the card ID in the form
                // DeathmatchPlayerDesc/<id>Description.
                Description.Term = "DeathmatchPlayerDesc/" + _currentCard.ID + "Description";
            }
        }

        /// <summary>
        /// Picks one of two progress labels. In-game or unowned cards prefer InGameProgressLabel,
        /// and owned album cards prefer ProgressLabel. Each case falls back to the other label if
        /// the preferred one is missing, and hides the other label only when the preferred one
        /// exists.
        /// </summary>
        private void UpdateLabels()
        {
            CardProgressLabel label = null;

            // An empty AltName falls back to the card definition's localized name.
            string name = _cardInfo.AltName == string.Empty
                ? _currentCard.Definition.GetLocalizedName()
                : _cardInfo.AltName;

            if (_cardInfo.IsInGameCard || !_currentCard.Data.Owned)
            {
                if (InGameProgressLabel || ProgressLabel)
                {
                    if (InGameProgressLabel)
                    {
                        label = InGameProgressLabel;
                        if (ProgressLabel)
                        {
                            ProgressLabel.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        label = ProgressLabel;
                    }

                    label.gameObject.SetActive(true);

                    // In-game cards show progress at the passed level, while unowned cards show it
                    // from the saved card data.
                    if (_cardInfo.IsInGameCard)
                    {
                        label.SetUp(_currentCard.Definition, name, _level);
                    }
                    else
                    {
                        label.SetUp(_currentCard.Definition, name, _currentCard.Data);
                    }
                }
            }
            else
            {
                if (InGameProgressLabel || ProgressLabel)
                {
                    if (ProgressLabel)
                    {
                        label = ProgressLabel;
                        if (InGameProgressLabel)
                        {
                            InGameProgressLabel.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        label = InGameProgressLabel;
                    }

                    label.gameObject.SetActive(true);
                    label.SetUp(_currentCard.Definition, name, _currentCard.Data);
                }
            }
        }

        private void UpdateButton()
        {
            // Outside the album, a card whose controller is not in a team gets no upgrade, use or
            // lock controls. Like the two returns after it, this return skips the evolve, promote
            // and use updates further down, leaving them in their previous state.
            if (!_inAlbum && cardController != null && !cardController.InTeam)
            {
                if (Upgradebutton != null)
                {
                    Upgradebutton.gameObject.SetActive(false);
                }

                if (UseButton != null)
                {
                    UseButton.gameObject.SetActive(false);
                }

                if (LockImage != null)
                {
                    LockImage.gameObject.SetActive(false);
                }

                return;
            }

            // An unowned card shows the lock image and hides the upgrade and use buttons.
            if (!_owned)
            {
                if (Upgradebutton != null)
                {
                    Upgradebutton.gameObject.SetActive(false);
                }

                if (UseButton != null)
                {
                    UseButton.gameObject.SetActive(false);
                }

                if (LockImage != null)
                {
                    LockImage.gameObject.SetActive(true);
                }

                return;
            }

            // At max level only the upgrade button and lock are hidden. The use button is left as
            // it was, because the method returns before reaching it.
            if (_maxLevel)
            {
                if (Upgradebutton != null)
                {
                    Upgradebutton.gameObject.SetActive(false);
                }

                if (LockImage != null)
                {
                    LockImage.gameObject.SetActive(false);
                }

                return;
            }

            if (LockImage != null)
            {
                LockImage.gameObject.SetActive(false);
            }

            if (Upgradebutton != null)
            {
                if (_inAlbum)
                {
                    // The price is for _level + 1, the same level the card requirement in
                    // UpdateWindow was computed for.
                    _coinPrice = CardUpgradeConstants.GetUpgradeCoinPrice(_currentCard, _level + 1);
                    if (UpdatePrice != null)
                    {
                        UpdatePrice.SetCurrency(_coinPrice);
                    }

                    // Without enough cards the button is hidden and the disabling image shown. The
                    // method then returns before the evolve and use logic runs.
                    if (!_enoughCards)
                    {
                        Upgradebutton.gameObject.SetActive(false);
                        Upgradebutton.interactable = false;
                        if (DisablingImage != null)
                        {
                            DisablingImage.gameObject.SetActive(true);
                        }
                        return;
                    }

                    Upgradebutton.gameObject.SetActive(true);
                    Upgradebutton.interactable = true;
                    if (HintUpgrade)
                    {
                        HintUpgrade.SetActive(true);
                    }

                    if (DisablingImage != null)
                    {
                        DisablingImage.gameObject.SetActive(false);
                    }
                }
                else
                {
                    // Outside the album the card is only viewed, so upgrading is hidden.
                    Upgradebutton.gameObject.SetActive(false);
                    Upgradebutton.interactable = false;
                    //only view card in album
                }
            }

            // Evolve and promote are considered only for an owned album card whose definition
            // names an evolution. If the evolution's card is missing from the cache, both buttons
            // are hidden.
            if (_owned && _inAlbum && _currentCard.Definition.Evolution != CardID.NONE)
            {
                Objects.LeveledCards.Card nextEvolve = Objects.LeveledCards.Card.GetCachedCard(_currentCard.Definition.Evolution);

                if (EvolveButton != null && PromoteButton != null && nextEvolve != null)
                {
                    // An unowned Hero-rarity evolution is offered through Promote. Any other
                    // evolution is offered through Evolve. Promote passes no level-lock display.
                    if (nextEvolve.Definition.Rarity == PlayerRarityTag.Hero && !nextEvolve.Data.Owned)
                    {
                        ShowCorrectEvolveButton(PromoteButton, EvolveButton, PromoteText, HintPromote, null);
                    }
                    else
                    {
                        ShowCorrectEvolveButton(EvolveButton, PromoteButton, EvolveText, HintEvolve, EvolveDisplay);
                    }
                }
                else
                {
                    if (EvolveButton)
                    {
                        EvolveButton.gameObject.SetActive(false);
                    }

                    if (PromoteButton)
                    {
                        PromoteButton.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                if (EvolveButton)
                {
                    EvolveButton.gameObject.SetActive(false);
                }

                if (PromoteButton)
                {
                    PromoteButton.gameObject.SetActive(false);
                }
            }

            if (UseButton)
            {
                // Use is shown only for an owned deck card that is not already in the team.
                UseButton.gameObject.SetActive(cardController != null && cardController.Place == CardPlace.Deck &&
                                               !cardController.InTeam && _owned);
            }
        }

        /// <summary>
        /// Shows one evolve-style button and hides the other. When evolving is unlocked, the button
        /// stays clickable even if the card is not ready; readiness only switches the text colour
        /// and the hints. When evolving is locked, the button is not clickable and switchCond 1 is
        /// passed to the level-lock display along with the unlock level.
        /// </summary>
        private void ShowCorrectEvolveButton(Button correct, Button disable, TextMeshProUGUI text, GameObject hint,
            CardDetailInfoDisplaySwitchObject levelLock)
        {
            correct.gameObject.SetActive(true);
            disable.gameObject.SetActive(false);
            int switchCond = 0;

            if (CardUpgradeConstants.IsEvolveUnlocked())
            {
                if (text)
                {
                    // The colour is captured only when it is not the disabled colour, so repeated
                    // redraws never overwrite the saved enabled colour with the grey one.
                    if (text.color != DisbleEvolve)
                    {
                        _activeEvolve = text.color;
                    }

                    if (!CardUpgradeConstants.IsReadyToEvolve(_currentCard))
                    {
                        text.color = DisbleEvolve;
                        if (hint)
                        {
                            hint.SetActive(false);
                        }
                    }
                    else
                    {
                        text.color = _activeEvolve;

                        // When the card is ready to evolve, the upgrade hint is hidden so only the
                        // evolve or promote hint points at the player.
                        if (HintUpgrade)
                        {
                            HintUpgrade.SetActive(false);
                        }

                        if (hint)
                        {
                            hint.SetActive(true);
                        }
                    }
                }

                correct.interactable = true;
            }
            else
            {
                correct.interactable = false;
                switchCond = 1;
            }

            if (levelLock)
            {
                levelLock.Set(CardUpgradeConstants.AviableEvolveOnLevel, switchCond);
            }
        }

        /// <summary>
        /// Data.Level has already been incremented when this runs, so XP is based on the new level.
        /// The XP is shown flying from the upgrade button, and the view then resyncs to the saved
        /// level.
        /// </summary>
        private void OnUpgreadePopUpclose(WindowReturnData windowReturnData)
        {
            Profile.AddXP(
                CardUpgradeConstants.GetXPFromUpgrade(_currentCard.Definition.Rarity, _currentCard.Data.Level),
                Upgradebutton.transform.position);
            _level = _currentCard.Data.Level;
            UpdateScreen();
        }

        /// <summary>
        /// Evolving or promoting can change the album, so the active album screen, if there is one,
        /// is refreshed after the redraw.
        /// </summary>
        private void OnEvolvePopUpclose(WindowReturnData windowReturnData)
        {
            _level = _currentCard.Data.Level;
            UpdateScreen();

            AlbumScreenController ctrl = ScreenMgr.ActiveSceneController as AlbumScreenController;

            if (ctrl != null)
            {
                ctrl.RefreshScreen();
            }
        }

        private void OnUpgradeButtonClick()
        {
            // The check uses _coinPrice from the last UpdateButton run. Without enough coins, the
            // shop opens on the coins tab for the parent window.
            if (Currency.Instance.Coins >= _coinPrice)
            {
                if (_currentCard != null)
                {
                    FirebaseManager.LogVirtualCurrencySpend(FirebaseManager.CurrencySpendContext.PlayerUpgrade,
                        "upgrade_" + _currentCard.ID, CurrencyID.Coins,
                        _coinPrice);
                    // Data.Level is incremented further down, so + 1 here logs the level the card
                    // is upgrading to.
                    FirebaseManager.LogCardUpgrade(_currentCard.ID.ToString(), _currentCard.Data.Level + 1);
                    FirebaseManager.LogUpgradeCard(_coinPrice);

                    Currency.Instance.SpendCurrencyLocal(CurrencyID.Coins, _coinPrice);

                    // The pop-up is opened before the local level changes. Its close callback,
                    // OnUpgreadePopUpclose, reads the updated level.
                    WindowManager.Instance.OpenWindow(WindowID.PlayerUpgraded, GetOpenedWindowDetail(),
                        CardID, OnUpgreadePopUpclose);

                    PlayfabManager.Instance.UpgradeCardOnServer(_currentCard, _coinPrice);

                    GlobalData.StatsData.CardUpgraded++;
                    GlobalData.StatsDS.Save();

                    // Applies the upgrade locally. For example, a level 2 card with 30 cards and a
                    // requirement of 20 becomes level 3 with 10 cards left.
                    _currentCard.Data.Level++;
                    _currentCard.Data.NumOfCardsOwned -= _cardsForNextUpgrade;

                    _level = _currentCard.Data.Level;
                    // UpdateScreen recomputes _enoughCards, the price and the buttons for the next
                    // level.
                    UpdateScreen();
                    float time = CardDetail.PlayUpgradeEndAnimation();
                    // The button stays disabled for the length of the upgrade animation, which
                    // PlayUpgradeEndAnimation returns.
                    Upgradebutton.interactable = false;

                    StartCoroutine(ActivateButtonAfterTime(time));

                    SendGameEvent(PropagationEventName, _currentCard.ID, false);
                    SoundManager.PlaySFX(SoundModel.Instance.PlayerUpgradeComplete);
                }
            }
            else
            {
                WindowExt.ShowShop(WindowManager.GetParentWindowDetail(this.gameObject), NewShopWindowController.Tab.Coins);
            }
        }

        /// <summary>
        /// Realtime waiting is unaffected by Time.timeScale. The button is re-enabled only if the
        /// recomputed _enoughCards still allows another upgrade.
        /// </summary>
        private IEnumerator ActivateButtonAfterTime(float time)
        {
            yield return new WaitForSecondsRealtime(time);
            if (_enoughCards) {
                Upgradebutton.interactable = true;
            }
        }

        /// <summary>
        /// The ContextMenu attribute lets the evolve window be opened from the Inspector while
        /// testing.
        /// </summary>
        [ContextMenu("OpenEvolve")]
        public void OpenEvolve()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            // The evolve and promote windows share OnEvolvePopUpclose, so both resync the level
            // and refresh the album when they close.
            WindowManager.Instance.OpenWindow(WindowID.Evolve, GetOpenedWindowDetail(), CardID, OnEvolvePopUpclose);
        }

        private void OpenPromote()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            WindowManager.Instance.OpenWindow(WindowID.PromotePlayer, GetOpenedWindowDetail(), CardID,
                OnEvolvePopUpclose);
        }

        #region Share

        private bool CanShowShareButton()
        {
            // Looks up the maximum level through the card's definition, so sharing is limited to
            // levels from 1 up to that maximum.
            int maxLevel =
                CardUpgradeConstants.GetMaxLevel(
                    Singleton<LeveledCardPresets>.Instance.GetCardDefinition(_cardInfo.LinkedCardID));
            // Sharing needs the sharing manager, the album screen, a non-in-game card and a card
            // controller.
            return Singleton<ShadowDeckSharingManager>.Instance != null && _inAlbum && !_cardInfo.IsInGameCard &&
                   _cardInfo.Controller != null && _cardInfo.Level >= 1 && _cardInfo.Level <= maxLevel;
        }

        private void OnShareClicked()
        {
            // Shares the cached card's saved definition and data, not the _level shown in the
            // window.
            Objects.LeveledCards.Card card = Objects.LeveledCards.Card.GetCachedCard(_cardInfo.LinkedCardID);
            Singleton<ShadowDeckSharingManager>.Instance.ShareCardDetail(card.Definition, card.Data);
        }
        #endregion
    }
}
