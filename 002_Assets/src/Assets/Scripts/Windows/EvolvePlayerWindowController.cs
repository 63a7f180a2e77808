/*
 * Runs the window that evolves a card into its next form. Opening the window with a card ID loads
 * that card and the card it evolves into. UpdateVisual then fills both card views, the progress
 * bar, the coin price and a lock message chosen by priority. An evolve click checks the player's
 * coins, removes the required copies of the source card, grants one evolved card, spends the coins
 * locally, asks PlayFab to evolve and starts the animator. Animation events then drive the card
 * counter and, at the end, a full refresh through UpdateVisual. Button and animation listeners are
 * added in ShowWindow and removed in HideWindow.
 */
using TMPro;
using DorlaVia;
using DorlaVia.Utils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Data;
using Assets.Scripts.Core.View.Window;
using DorlaVia.View.Window;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Windows.Tutorial;
using Assets.Scripts.Graphic.LeveledCards;
using DorlaVia.Server.Playfab;
using DorlaVia.I2Utils;
using I2.Loc;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Core.Dough;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.Scripts.Utils.Firebase;
using static Assets.Scripts.Core.Game;
using static Assets.Scripts.Utils.Firebase.FirebaseManager;
using Assets.Scripts.Graphic.Navigation;

namespace Assets.Scripts.Windows {
    public class EvolvePlayerWindowController : Extensions.WindowControllerExtended {

        #region members
        [Header("Text")]
        public TextMeshProUGUI LevelText;

        [Header("UI Components")]
        public CardController CardControllerOrigin;
        public CardController CardControllerEvolution;
        public CardController CardControllerEvolutionAnim;

        [Header("Buttons")]
        public Button CloseButton;
        public Button SkipButton;
        public Button ClaimButton;
        public Button EvolveButton;
        public GameObject EvolveBlinking;

        [Header ("Animation")]
        public EvolveAnimEvents Events;
        public TutorialAlbumController AlbumController;
        public TextMeshProUGUI CardsCount;
        public TextMeshProUGUI CardsCostDisplay;
        public CardProgressBar ProgressBar;

        [Header("Controls")]
        public GameObject Controls;

        [Header("Locked")]
        public GameObject Locked;
        public Image LockedFrame;
        public Image LockedFrameAbility;
        public Localize LockedDesc;
        public TextMeshProUGUI LockedDescNumber;
        public Image LockedDescIcon;
        public I2TermSelector LockedCardLevelTerm;
        public I2TermSelector LockedCardArenaTerm;
        public I2TermSelector LockedCardCardsPrice;
        public I2TermSelector LockedCardPrice;
        public Sprite Trophies;
        public Image FrameCardCount;
        public Image IconCards;

        [Header("Price")]
        public CurrencyDisplay Price;

        [Header("Other")]
        public Animator EvolveAnim;
        public float SkipSpeedMultiplier = 5f;
        #endregion members

        #region fields
        protected CardUpgradeConstants.FighterLevelStats _statsBefore;
        protected CardUpgradeConstants.FighterLevelStats _statsNow;
        protected int _levelCost = 1;
        /// <summary>
        /// Number of evolved cards granted per evolve. UpdateVisual sets it to 1 and multiplies the
        /// coin price by it.
        /// </summary>
        protected int _cardCount;
        protected Card _cardOrigin;
        protected Card _cardEvolution;
        /// <summary>
        /// Coin cost of the current evolve. It picks the lock message in UpdateVisual and decides
        /// in OnEvolveClick whether the shop opens instead.
        /// </summary>
        protected long _price;
        /// <summary>
        /// Copies of the source card consumed by one evolve, looked up by rarity on every
        /// UpdateVisual.
        /// </summary>
        protected int _cardsPrice;
        /// <summary>
        /// Owned copies of the source card just before the last evolve, kept so BarAnimation can
        /// count across the spent cards after the real count has changed.
        /// </summary>
        protected int _countBeforeEvolve;
        #endregion fields

        /// <summary>
        /// Each listener added here has a matching removal in HideWindow, so the window must be
        /// hidden before it is shown again or the handlers run twice. The skip button is made
        /// visible again on every show.
        /// </summary>
        protected override void ShowWindow() {
            base.ShowWindow();
            if (CloseButton != null) {
                CloseButton.onClick.AddListener(OncloseClick);
            }
            if (EvolveButton != null) {
                EvolveButton.onClick.AddListener(OnEvolveClick);
            }
            if(SkipButton != null) {
                SkipButton.gameObject.SetActive(true);
            }
            if (ClaimButton != null) {
                ClaimButton.onClick.AddListener(OnClaimClick);
            }
            if (Events) {
                Events.SignalOnBarChange.AddListener(BarAnimation);
                Events.SignalAnimationEnd.AddListener(EvolveAnimationEnd);
            }
        }

        #region button handlers
        /// <summary>
        /// Besides undoing the ShowWindow subscriptions, this ends any progress bar update still
        /// running in the animation events, so a bar tween does not outlive the window.
        /// </summary>
        protected override void HideWindow() {
            base.HideWindow();
            if (CloseButton != null) {
                CloseButton.onClick.RemoveListener(OncloseClick);
            }
            if (EvolveButton != null) {
                EvolveButton.onClick.RemoveListener(OnEvolveClick);
            }
            if (ClaimButton != null) {
                ClaimButton.onClick.RemoveListener(OnClaimClick);
            }
            if (Events) {
                Events.EndUpdateProgressBar();
                Events.SignalOnBarChange.RemoveListener(BarAnimation);
                Events.SignalAnimationEnd.RemoveListener(EvolveAnimationEnd);
            }
        }

        /// <summary>
        /// Leaves the album tutorial flow. It closes this window and the upgrade card window, sends
        /// the navigation bar home, then marks the tutorial step as completed and saves the hints
        /// data.
        /// </summary>
        public void TutorialAlbumBtnWindowCallback(WindowDetail wd, object context) {
            OncloseClick();
            Singleton<WindowManager>.Instance.CloseWindow(WindowID.UpgradeCard, null);
            FindObjectOfType<NavigationBarController>().TutorialOnHomeClicked();
            GlobalData.HintsData.TutorialCompleted(new List<string> { "AlbumTutorial4Played" }, true);
            GlobalData.HintsData.Save();
        }

        private void OncloseClick() {
            CloseWindow();
        }

        /// <summary>
        /// Rebuilds the whole view from _cardOrigin and _cardEvolution, so both must already be set
        /// by PrepareToOpenWindow. It runs on open and again after the evolve animation ends, which
        /// lets the counts and lock state reflect the cards just spent.
        /// </summary>
        protected virtual void UpdateVisual() {
            CardControllerOrigin.LinkCard(_cardOrigin.ID);
            // When the evolved card is not owned yet, both evolution views are drawn in the
            // opponent card style before the card is linked.
            if (!_cardEvolution.Data.Owned) {
                CardControllerEvolution.SetAsOpponentCard(1);
                CardControllerEvolutionAnim.SetAsOpponentCard(1);
            }
            CardControllerEvolution.LinkCard(_cardOrigin.Definition.Evolution);
            CardControllerEvolutionAnim.LinkCard(_cardOrigin.Definition.Evolution);
            _cardsPrice = CardUpgradeConstants.GetEvolveCardsPrice(_cardOrigin.Definition.Rarity);
            bool ready = CardUpgradeConstants.IsReadyToEvolve(_cardOrigin);
            int baseLevelToEvolve = CardUpgradeConstants.GetBaseEvolveLevel(_cardOrigin.Definition.Rarity);
            if(ProgressBar) {
                // The bar shows owned copies against the evolve cost. For example, 7 owned with a
                // cost of 10 shows 7 of 10.
                ProgressBar.SetupProgressBar(_cardOrigin.Data.NumOfCardsOwned, _cardsPrice);
            }
            if (LockedFrame) {
                LockedFrame.sprite = Singleton<LeveledCardPresets>.Instance.GetBackgroundSprite(_cardEvolution.Definition);
            }
            if (LockedFrameAbility) {
                // The cooldown bar frame appears only when the evolved card has a first special
                // ability; otherwise it is hidden.
                if (_cardEvolution.Definition.GetSpecialAbility(0) != null) {
                    LockedFrameAbility.gameObject.SetActive(true);
                    LockedFrameAbility.sprite = Singleton<LeveledCardPresets>.Instance.GetCooldownBar(_cardEvolution.Definition.Rarity);
                } else {
                    LockedFrameAbility.gameObject.SetActive(false);
                }
            }

            if (CardsCostDisplay) {
                CardsCostDisplay.gameObject.SetActive(true);
                CardsCostDisplay.text = _cardsPrice.ToString();
            }

            _cardCount = 1;
            if (Price) {
                int evolvePrice = GetEvolvePrice(_cardOrigin.Definition.Rarity);
                // GetEvolvePrice returns 0 for rarities it does not list, so such cards cost no
                // coins.
                _price = evolvePrice * _cardCount;
                Price.SetCurrency(CurrencyID.Coins, _price);
            }

            // The readiness check only swaps the controls panel for the locked panel. Whether the
            // evolve button is usable is set separately through UpdateLockState below.
            if (ready) {
                if (Locked) {
                    Locked.SetActive(false);
                }
                if (Controls) {
                    Controls.SetActive(true);
                }
                Color backColor = Singleton<LeveledCardPresets>.Instance.GetBackgroundColor(_cardEvolution.Definition.Rarity);
                if (CardsCount) {
                    CardsCount.text = "+" + _cardCount.ToString();
                    CardsCount.color = backColor;
                }
                if (FrameCardCount) {
                    FrameCardCount.color = backColor;
                }
                if (IconCards) {
                    IconCards.color = backColor;
                }

            } else {
                if (Controls) {
                    Controls.SetActive(false);
                }
                if (Locked) {
                    Locked.SetActive(true);
                }
            }

            if (LockedDesc) {
                int baseEnvolveLevel = CardUpgradeConstants.GetBaseEvolveLevel(_cardOrigin.Definition.Rarity);
                if (!_cardEvolution.Unlocked) {
                    // AvailableFromArena is treated as one-based and clamped into the season list.
                    // Arena 3 reads season index 2, while 0 or a value past the end falls back to
                    // the first or last season.
                    int arena = Mathf.Clamp(_cardEvolution.Definition.AvailableFromArena - 1, 0, MultiplayerLeaguesManager.Instance.Seasons.Count - 1);
                    ASeason season = MultiplayerLeaguesManager.Instance.Seasons[arena];
                    ASeasonMatch match = season.GetFirstMatch();
                    // The first reason that applies wins: the arena is still locked, then the
                    // level is too low, then there are too few cards, then there are too few
                    // coins. Each reason except the coin shortage disables the evolve button.
                    UpdateLockState (LockedCardArenaTerm.Term, match.CrownsRequirement.CrownsToUnlock.ToString(), false, Trophies);
                } else if (_cardOrigin.Data.Level < baseEnvolveLevel) {
                    // The required level shown is the rarity's base level plus the evolve level.
                    // The comparison above checks the card's stored level against the evolve level
                    // alone.
                    UpdateLockState(LockedCardLevelTerm.Term, (LeveledCardPresets.BaseLevelRarity(_cardOrigin.Definition.Rarity) + baseLevelToEvolve).ToString(), false);
                } else if (_cardsPrice > _cardOrigin.Data.NumOfCardsOwned) {
                    UpdateLockState(LockedCardCardsPrice.Term, string.Empty, false);
                } else if (_price > Currency.Instance.Coins) {
                    // The button stays enabled when only coins are short, so a click reaches
                    // OnEvolveClick, which opens the coin shop.
                    UpdateLockState(LockedCardPrice.Term, string.Empty, true);
                } else {
                    UpdateLockState(string.Empty, string.Empty, true);
                }
            }
        }

        /// <summary>
        /// An empty term hides the description and an empty number hides the number text. A null
        /// icon hides the icon image. The blinking highlight follows the button's enabled state
        /// only when the button exists.
        /// </summary>
        private void UpdateLockState(string term = "", string num = "", bool enableButton = true, Sprite icon = null) {
            if (term != string.Empty) {
                LockedDesc.gameObject.SetActive(true);
                LockedDesc.SetTerm(term);
            } else {
                LockedDesc.gameObject.SetActive(false);
            }

            if (num != string.Empty) {
                LockedDescNumber.gameObject.SetActive(true);
                LockedDescNumber.SetText(num.ToString());
            } else {
                LockedDescNumber.gameObject.SetActive(false);
            }

            if (EvolveButton) {
                EvolveButton.interactable = enableButton;
                if (EvolveBlinking) {
                    EvolveBlinking.SetActive(enableButton);
                }
            }
            if (LockedDescIcon) {
                LockedDescIcon.gameObject.SetActive(icon != null);
                if (icon != null) {
                    LockedDescIcon.sprite = icon;
                }
            }
        }

        /// <summary>
        /// Maps a rarity to its coin price for one evolve. Any rarity outside the four listed cases
        /// falls through to 0.
        /// </summary>
        private int GetEvolvePrice(PlayerRarityTag rarity) {
            switch (rarity) {
                case PlayerRarityTag.Common:
                    return CardUpgradeConstants.CommonEvolvePrice;
                case PlayerRarityTag.Rare:
                    return CardUpgradeConstants.RareEvolvePrice;
                case PlayerRarityTag.Epic:
                    return CardUpgradeConstants.EpicEvolvePrice;
                case PlayerRarityTag.Legendary:
                    return CardUpgradeConstants.LegendaryEvolvePrice;
            }
            return 0;
        }

        #endregion button handlers

        #region public methods
        /// <summary>
        /// Only CardID content loads new cards. Other content leaves the previous cards and view as
        /// they were. The animator is switched off first so the view starts in its resting state.
        /// </summary>
        public override void PrepareToOpenWindow(object content) {
            if (EvolveAnim) {
                EvolveAnim.enabled = false;
            }
            if (content is CardID) {
                CardID id = (CardID)content;
                _cardOrigin = Card.GetCachedCard(id);
                // The evolved card comes from the source definition's Evolution ID, so the source
                // card is expected to have an evolution.
                _cardEvolution = Card.GetCachedCard(_cardOrigin.Definition.Evolution);
                UpdateVisual();
            }
        }

        private void OnEvolveClick() {
            // If the player is short on coins, the shop opens on the coins tab and nothing is
            // spent or changed.
            if (Currency.Instance.Coins < _price) {
                WindowDetail window = WindowManager.GetParentWindowDetail(gameObject);
                WindowExt.ShowShop(window, NewShopWindowController.Tab.Coins);
                return;
            }
            int beforeCount = 0;
            // The owned count is recorded before the cards are removed, so BarAnimation can still
            // count from the old total.
            _countBeforeEvolve = _cardOrigin.Data.NumOfCardsOwned;
            int baseEnvolveLevel = CardUpgradeConstants.GetBaseEvolveLevel(_cardOrigin.Definition.Rarity);
            beforeCount = 1;
          
            // Cards and coins change locally before the PlayFab call. The window does not wait for
            // a server reply before showing the result.
            CardUtils.AddCards(_cardOrigin.ID, _cardsPrice * -1, true);
            // beforeCount is 1, so each evolve adds exactly one evolved card and passes 1 to the
            // PlayFab call.
            CardUtils.UnlockAndAddCards(new List<CardAmount>() { new CardAmount(_cardOrigin.Definition.Evolution, beforeCount) }, true);
            Currency.Instance.SpendCurrencyLocal(CurrencyID.Coins, _price);
            CallPlayfabEvolve(_cardOrigin.ID, beforeCount);
            // Without an animator, no animation event follows, so the view is not refreshed by
            // EvolveAnimationEnd.
            if (EvolveAnim) {
                SoundManager.PlaySFX(SoundModel.Instance.Evolve, false);
                EvolveAnim.enabled = true;
                EvolveAnim.SetTrigger("Evolve");
            }
            // The evolve event and both analytics logs fire once per click with the coin price,
            // even when the price is 0.
            Singleton<PlayfabManager>.Instance.OnCardEvolved.Dispatch(_cardOrigin.ID, _price);
            FirebaseManager.LogVirtualCurrencySpend(CurrencySpendContext.PlayerUpgrade, "evolve_" + _cardOrigin.ID, CurrencyID.Coins, _price);
            FirebaseManager.LogEvolveCard(_price);
        }

        /// <summary>
        /// Virtual so a subclass can route the evolve request elsewhere. The second argument
        /// receives the number of evolved cards granted.
        /// </summary>
        protected virtual void CallPlayfabEvolve (CardID cardID, int UsedLevels) {
            Singleton<PlayfabManager>.Instance.EvolveCard(cardID, UsedLevels);
        }

        /// <summary>
        /// Called from the animation's bar change signal with a progress value from the animation.
        /// </summary>
        protected void BarAnimation (float lerp) {
            if (ProgressBar) {
                // Interpolates between the count after spending and the count before. For example,
                // with 12 before and a cost of 10, lerp 0 shows 2, lerp 0.5 shows 7 and lerp 1
                // shows 12.
                int count = Mathf.RoundToInt(Mathf.Lerp(_countBeforeEvolve - _cardsPrice, _countBeforeEvolve, lerp));
                ProgressBar.SetText(count, _cardsPrice);
            }
        }

        /// <summary>
        /// Switching the animator off returns it to a resting state. UpdateVisual then reads the
        /// new counts, price and lock state.
        /// </summary>
        protected virtual void EvolveAnimationEnd() {
            if (EvolveAnim) {
                EvolveAnim.enabled = false;
            }
            UpdateVisual();
        }

        private void OnContinueButtonShown() {
            if (SkipButton != null) {
                SkipButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Plays the evolve sound and fires the separate Evolved trigger. It does not change any
        /// cards or coins.
        /// </summary>
        private void OnClaimClick() {
            if (EvolveAnim) {
                SoundManager.PlaySFX(SoundModel.Instance.Evolve, false);
                EvolveAnim.SetTrigger("Evolved");
            }
        }
        #endregion public methods
    }
}
