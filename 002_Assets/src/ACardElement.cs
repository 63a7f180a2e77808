using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Graphic;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Windows;
using DG.Tweening;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base for parts of a card view. The attribute setters do nothing unless overridden.
/// </summary>
public abstract class ACardElement : MonoBehaviour {
    public abstract void Setup(ICard card = null, CardViewConfig config = null, Signal despawn = null, CardID cardid = CardID.Undefined);

    public virtual void SetupIntAttribute(int value, StatsType id) { }

    public virtual void SetupBoolAttribute(bool value, StatsType id) { }
}

/// <summary>
/// Copies of a card owned against the copies its next upgrade needs, as a bar and a count.
/// </summary>
public class CardProgressBar : ACardElement {
    public Image Fill;
    public TMPro.TextMeshProUGUI Text;

    public override void Setup(ICard card, CardViewConfig config, Signal despawn, CardID cardid) {
        SetupProgressBar(card.IData.NumOfCardsOwned, CardUpgradeConstants.GetNeededCardsForLevelUpgrade(card.IData.Level + 1));
    }

    public void SetupProgressBar(int owned, int price) {
        Fill.fillAmount = price > 0 ? (float) owned / price : 1f;
        SetText(owned, price);
    }

    public void SetText(int owned, int price) {
        Text.text = owned + "/" + price;
    }
}

/// <summary>
/// Base catch for all relevant card controllers
/// </summary>
public class BaseCardController : MonoBehaviour
{
    /// <summary>
    /// Static signals are shared by every card controller. Listeners receive the controller that
    /// raised them.
    /// </summary>
    public static Signal<BaseCardController> SignalOnCardClick { get; } = new Signal<BaseCardController>();
    public static Signal<BaseCardController, CardController.CardAction> SignalOnCardAction { get; } = new Signal<BaseCardController, CardController.CardAction>();

    /// <summary>
    /// Handles general card UI. Needs CardView.Setup() call for initialization
    /// </summary>
    public BaseCardView View;

    /// <summary>
    /// Stores custom view configuration
    /// </summary>
    public CardViewConfig config;

    /// <summary>
    /// Currently linked ID for the card. Prevents overdue DB calls.
    /// </summary>
    public CardID LinkedCardID;

    /// <summary>
    /// Where is the card currently located. Internal default undefined is present.
    /// </summary>
    public CardPlace Place;

    /// <summary>
    /// If the card is bound to an opponent, skip as many updates and options as possible.
    /// </summary>
    public bool OpponentCard;

    /// <summary>
    /// Canvas the view should be rendered on. By default canvas from this prefab is taken, at least attempted. Utilized mainly in battles.
    /// </summary>
    public Canvas canvas;
    /// <summary>
    /// Is this card in a ARPG match?
    /// </summary>
    public bool InMatch;

    /// <summary>
    /// Is card in the battle level?
    /// </summary>
    public bool InStack;

    /// <summary>
    /// Is card in a battle opponent/player team.
    /// </summary>
    public bool InTeam;

    /// <summary>
    /// Are there user interactions with the card UI?
    /// </summary>
    public bool SimpleShow;

    /// <summary>
    /// Card loaded in a match. Applied updates.
    /// </summary>
    public MatchStatsCard MatchCard;

    /// <summary>
    /// Check if the card has been selected to be upgraded just now
    /// </summary>
    private bool _selectedInAlbum;

    /// <summary>
    /// Ensures that the click event is only attached once.
    /// </summary>
    private bool _clickEventAttached;

    /// <summary>
    /// Stores information about raid opponents.
    /// </summary>
    int _opponentLevel;
    string _opponentAltName = string.Empty;

    #region LIFECYCLE

    /// <summary>
    /// Takes the BaseCardView on this object, replacing any value assigned in the inspector.
    /// </summary>
    void Awake() {
        this.View = this.gameObject.GetComponent<BaseCardView>();
    }

    protected virtual void OnEnable() {
        if (this.View != null) {
        }
    }

    protected virtual void OnDisable() {
        if (this.View != null) {
        }
    }

    #endregion

    /// <summary>
    /// Click handling is attached only for player cards, and never on the Level or AfterLevel
    /// places.
    /// </summary>
    public virtual void LinkCard(CardID cardID, CardPlace place = CardPlace.Album) {
        Place = place;
        // LinkedCardID still holds the previous card here. It is overwritten only after the new
        // setup, so the old view is torn down only when a card was linked before.
        if (LinkedCardID != CardID.Undefined && View)
            View.TearDown();
        if (View)
            View.Setup(config, Card.GetCachedCard(cardID), place);
        LinkedCardID = cardID;
        if (!OpponentCard && Place != CardPlace.AfterLevel && Place != CardPlace.Level) {
            AttachClickEvent();
        }
    }

    /// <summary>
    /// LinkedCardID is kept, so LinkSelf can restore the card. UnlinkPlayer clears it.
    /// </summary>
    public virtual void UnLinkCard() {
        DeattachClickEvent();
        if (View)
            View.TearDown();
    }

    /// <summary>
    /// Re-links the current card, for example to rebuild the view for another place.
    /// </summary>
    public void LinkSelf(CardPlace place) {
        LinkCard(LinkedCardID, place);
    }

    public virtual void UpdateView(CardID id = CardID.Undefined) {

    }

    /// <summary>
    /// The parameter shadows the MatchCard field, and the field is not changed here.
    /// </summary>
    public void UpdateMatchCardData(MatchStatsCard MatchCard, bool allowAnimatedHealth = true) {
        View.UpdateStats(MatchCard, allowAnimatedHealth);
        View.UpdateAttributes(MatchCard);
        this.View.UpdateAbility(MatchCard);
    }

    /// <summary>
    /// Card supports drag and drop, setup drag components. Does nothing by default
    /// </summary>
    /// <param name="stack"></param>
    public virtual void SetupDrag(bool stack) {
    }

    /// <summary>
    /// Card has been assigned to a position that does not require drag and drop, disable drag components. Does nothing by default
    /// </summary>
    public virtual void RemoveDrag() {
    }

    public virtual void SelectCard() {
        SoundManager.PlaySFX(Assets.Scripts.Data.SoundModel.Instance.ButtonClick);
        // Clan cards are selected and reported through SignalOnCardClick. All other places open
        // the upgrade window.
        if (Place != CardPlace.Clan) {
            OpenUpgradeWindow();

            // For a player's card outside a match, the first tap clears its new-card flag and
            // saves. Later taps find the flag false and do not save again.
            if (MatchCard == null) {
                Assets.Scripts.Data.Cards.CardData childData = Assets.Scripts.Data.Cards.CardData.GetCachedCardData(LinkedCardID);
                if(childData != null && childData.NewCard) {
                    childData.NewCard = false;
                    GlobalData.LeveledCardsDS.Save();
                    if (View) {
                        View.UpdateNewCard(false);
                    }
                }
            }
        } else if (Place == CardPlace.Clan) {
            this.View.SelectCard();
            SignalOnCardClick.Dispatch(this);
            
        } else if (InStack) {
            StackUse();
        }
    }

    protected virtual void StackUse() {

    }

    public void DeselectCard() {
        this.View.DeselectCard();
    }

    public void AttachClickEvent() 
    {
        // The flag keeps SelectCard from being subscribed twice, which would run it twice per
        // click.
        if (!_clickEventAttached) {
            this.View.OnClickEvent += this.SelectCard;
            _clickEventAttached = true;
        }
    }

    public void DeattachClickEvent() 
    {
        if (_clickEventAttached) {
            this.View.OnClickEvent -= this.SelectCard;
            _clickEventAttached = false;
        }
    }

    public void OpenUpgradeWindow() 
    {
        WindowDetail details = WindowManager.GetParentWindowDetail(this.gameObject);

        int cardLevel;
        string cardAltName = string.Empty;
        int abilitySelected = 0;
        bool noData = false;

        // Match data takes precedence over opponent data, which takes precedence over the cached
        // card. Both non-cached sources pass noData as true, and an opponent's ability is always
        // 0.
        if (MatchCard != null) {
            cardLevel = MatchCard.Level;
            cardAltName = MatchCard.AltName;
            abilitySelected = MatchCard.AbilitySelected;
            noData = true;
        }
        else if (OpponentCard) {
            cardLevel = _opponentLevel;
            cardAltName = _opponentAltName;
            abilitySelected = 0;
            noData = true;
        }
        else {
            // No null check is done, so LinkedCardID must name a card with cached data here.
            Card card = Card.GetCachedCard(LinkedCardID);
            cardLevel = card.Data.Level;
            cardAltName = card.Data.AltName;
            abilitySelected = card.Data.SelectedAbility;
        }
        WindowMgr.OpenWindow(WindowID.UpgradeCard, WindowManager.GetParentWindowDetail(gameObject), new UpgradeCardController.UpgradeCardInfoWrapper(LinkedCardID, noData, cardLevel, cardAltName, abilitySelected, this, 0));
        SignalOnCardAction.Dispatch(this, CardController.CardAction.ShowUpgrade);
    }

    public void UseCard() {
        SignalOnCardClick.Dispatch(this);
        this.View.SelectCard();
    }

    /// <summary>
    /// Asks the screen to take this card out of the team.
    /// </summary>
    public void RemoveCard() {
        SignalOnCardAction.Dispatch(this, CardController.CardAction.Remove);
    }

    /// <summary>
    /// Checks whether the card is user controlled. Useful for sorting
    /// </summary>
    /// <returns></returns>
    public bool IsInTeam() {
        return GlobalData.CampaignGlobalData.PlayerTeamContains(LinkedCardID);
    }

    /// <summary>
    /// OpponentCard must be set before LinkCard for the click handler to be skipped. The alt name
    /// is not set here.
    /// </summary>
    public void SetAsOpponentCard(int level) {
        this._opponentLevel = level;
        this.OpponentCard = true;
    }

    /// <summary>
    /// Clears only the link fields. The view and the click handler are left as they are.
    /// </summary>
    public virtual void UnlinkPlayer() {
        this.LinkedCardID = CardID.Undefined;
        this.Place = CardPlace.Default;
    }
}
