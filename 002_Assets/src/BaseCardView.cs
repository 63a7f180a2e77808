/*
 * Builds and drives the visible parts of one card. Awake wraps each assigned prefab in a
 * CardElementSlot that gets this object's transform and the shared SignalDespawnComponents. Setup
 * then decides, slot by slot, whether each part is requested, using the view config, the card's
 * unlocked, owned and new flags, and where the card is placed. Later calls forward match updates
 * and effect animations to whichever elements exist. Awake must run before any other member,
 * because every member dereferences the slot fields. The update, effect and getter members check
 * for an element and do nothing or return null when none exists.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Graphic.LeveledCards.Player;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.UI;
using DorlaVia.Utils;
using DorlaVia.View;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;

public class BaseCardView : SingleButtonViewBehaviour {
    #region Prefabs

    /// <summary>
    /// Each prefab is handed to exactly one slot in Awake; the slot's type parameter must match the
    /// component the prefab carries.
    /// </summary>
    [Header("Prefabs")]
    public GameObject ProgressBarPrefab;
    public GameObject CardStatsPrefab;
    public GameObject AbilityPrefab;
    public GameObject DisabledCardStatsPrefab;
    public GameObject StealthPrefab;
    public GameObject LevelPrefab;
    public GameObject ShadowPrefab;
    public GameObject ActivePrefab;
    public GameObject NewPrefab;
    public GameObject AttributesPrefab;
    public GameObject TextPrefab;
    public GameObject EffectsPrefab;
    public GameObject DragPrefab;
    public GameObject CardDragPrefab;
    public GameObject AttackBuffPrefab;
    public GameObject HealthBuffPrefab;

    #endregion

    #region BaseItems

    /// <summary>
    /// Both fields are optional: SetupBase skips either one when it is not assigned.
    /// </summary>
    [Header("BaseItems")]
    public PlayerAvatarController AvatarController;
    public Image CardRarityBackground;
    public Canvas canvas;

    #endregion

    #region Private elements

    private CardElementSlot<CardProgressBar> _progressBarSlot;
    private CardElementSlot<CardStatsViewElement> _cardStatsSlot;
    private CardElementSlot<CardAbilityInfoDisplay> _cardAbilitySlot;
    private CardElementSlot<CardDisabledStatsViewElement> _cardDisabledStatsSlot;
    private CardElementSlot<CardStealthElement> _cardStealthSlot;
    private CardElementSlot<CardLevelElement> _cardLevelSlot;
    private CardElementSlot<CardShadowElement> _cardShadowSlot;
    private CardElementSlot<CardActiveElement> _cardActiveSlot;
    private CardElementSlot<CardNewElement> _cardNewSlot;
    private CardElementSlot<CardAttributesElement> _cardAttributesSlot;
    private CardElementSlot<CardTextElement> _cardTextSlot;
    private CardElementSlot<CardEffectsElement> _cardEffectsSlot;
    private CardElementSlot<CardDragElement> _cardDragSlot;
    private CardElementSlot<CardAttackBuffElement> _cardAttackBuffSlot;
    private CardElementSlot<CardHealthBuffElement> _cardHealthBuffSlot;

    #endregion

    /// <summary>
    /// The same signal instance is given to every slot, so one Dispatch from TearDown reaches all
    /// fifteen of them at once.
    /// </summary>
    public Signal SignalDespawnComponents = new Signal();

    #region Unity methods

    /// <summary>
    /// The slots are created here rather than in field initialisers because they need the
    /// serialized prefab references and this transform, which are only available once the object
    /// exists.
    /// </summary>
    private void Awake() {
        _progressBarSlot = new CardElementSlot<CardProgressBar>(
            ProgressBarPrefab, transform, SignalDespawnComponents);
        _cardStatsSlot = new CardElementSlot<CardStatsViewElement>(
            CardStatsPrefab, transform, SignalDespawnComponents);
        _cardAbilitySlot = new CardElementSlot<CardAbilityInfoDisplay>(
            AbilityPrefab, transform, SignalDespawnComponents);
        _cardDisabledStatsSlot = new CardElementSlot<CardDisabledStatsViewElement>(
            DisabledCardStatsPrefab, transform, SignalDespawnComponents);
        _cardStealthSlot = new CardElementSlot<CardStealthElement>(
            StealthPrefab, transform, SignalDespawnComponents);
        _cardLevelSlot = new CardElementSlot<CardLevelElement>(
            LevelPrefab, transform, SignalDespawnComponents);
        _cardShadowSlot = new CardElementSlot<CardShadowElement>(
            ShadowPrefab, transform, SignalDespawnComponents);
        _cardActiveSlot = new CardElementSlot<CardActiveElement>(
            ActivePrefab, transform, SignalDespawnComponents);
        _cardNewSlot = new CardElementSlot<CardNewElement>(
            NewPrefab, transform, SignalDespawnComponents);
        _cardAttributesSlot = new CardElementSlot<CardAttributesElement>(
            AttributesPrefab, transform, SignalDespawnComponents);
        _cardTextSlot = new CardElementSlot<CardTextElement>(
            TextPrefab, transform, SignalDespawnComponents);
        _cardEffectsSlot = new CardElementSlot<CardEffectsElement>(
            EffectsPrefab, transform, SignalDespawnComponents);
        _cardDragSlot = new CardElementSlot<CardDragElement>(
            DragPrefab, transform, SignalDespawnComponents);
        _cardAttackBuffSlot = new CardElementSlot<CardAttackBuffElement>(
            AttackBuffPrefab, transform, SignalDespawnComponents);
        _cardHealthBuffSlot = new CardElementSlot<CardHealthBuffElement>(
            HealthBuffPrefab, transform, SignalDespawnComponents);
    }

    #endregion

    #region Card setup

    /// <summary>
    /// The cast to Card means a card that is only an ICard will throw when an AvatarController is
    /// assigned, so callers with an avatar must pass the concrete Card type.
    /// </summary>
    private void SetupBase(ICard card) {
        if (AvatarController) {
            AvatarController.SetPlayer(((Card) card).Definition.AvatarDefinition);
        }

        if (CardRarityBackground) {
            CardRarityBackground.sprite = Singleton<LeveledCardPresets>
                .Instance.GetBackgroundSprite(card.IDefinition.Rarity, IsTaunt(card.IDefinition));
        }
    }

    /// <summary>
    /// A null definition is treated as not taunting instead of throwing, so the rarity background
    /// lookup still gets a value.
    /// </summary>
    private bool IsTaunt(ICardDef cardDefinition) {
        return cardDefinition != null && cardDefinition.IsTaunt();
    }

    /// <summary>
    /// SetupBase runs first so the avatar and background are in place before any slot is set up.
    /// Each slot receives its own show flag together with the card and config. Example: with every
    /// Allow flag true and a card that is unlocked but not owned, the progress bar, stealth and
    /// level are not requested, shadow is requested, and attributes are requested only when place
    /// is CardPlace.Level.
    /// </summary>
    public void Setup(CardViewConfig config, ICard card, CardPlace place=CardPlace.None) {
        SetupBase(card);

        _progressBarSlot.Setup(
            config.AllowProgressBar && card.Unlocked && card.IData.Owned,
            card, config);
        _cardStatsSlot.Setup(
            config.AllowStats,
            card, config);
        // This flag is the negation of the stats flag, so each call requests exactly one of the
        // stats and disabled-stats elements.
        _cardDisabledStatsSlot.Setup(
            !config.AllowStats,
            card, config);
        _cardAbilitySlot.Setup(
            config.AllowAbility,
            card, config);
        // Stealth also needs a negative DefensePriority; a value of zero or more never requests it
        // here, whatever the config says.
        _cardStealthSlot.Setup(
            config.AllowStealth && card.Unlocked && card.IData.Owned && card.IDefinition.DefensePriority < 0,
            card, config);
        _cardLevelSlot.Setup(
            config.AllowLevel && card.Unlocked && card.IData.Owned,
            card, config);
        _cardShadowSlot.Setup(
            config.AllowShadow && !card.IData.Owned,
            card, config);
        // CardPlace.Level overrides the unlocked and owned checks, so attributes can appear for
        // cards the player does not have.
        _cardAttributesSlot.Setup(
            config.AllowAttributes && ((card.Unlocked && card.IData.Owned) || place == CardPlace.Level),
            card, config);
        _cardTextSlot.Setup(
            config.AllowText,
            card, config);
        _cardEffectsSlot.Setup(
            config.AllowIngameEffects,
            card, config);
        _cardDragSlot.Setup(
            config.AllowDragging,
            card, config);
        _cardAttackBuffSlot.Setup(
            config.AllowAttackBuff,
            card, config);
        _cardHealthBuffSlot.Setup(
            config.AllowHealthBuff,
            card, config);
        // The new badge depends on IData.NewCard as well as the config; UpdateNewCard can change
        // it afterwards.
        _cardNewSlot.Setup(
            config.AllowNew && card.IData.NewCard,
            card, config);
    }

    #endregion

    #region Controls

    /// <summary>
    /// Dispatches the signal every slot was built with, so one call despawns all the card's
    /// components together.
    /// </summary>
    public void TearDown() {
        SignalDespawnComponents.Dispatch();
    }

    /// <summary>
    /// When exactly one handler exists and it already matches the request, it is kept. A stacked
    /// request needs an ADragCardHandler; a non-stacked request accepts any single existing
    /// handler. In every other case all handlers are removed and one new handler of the requested
    /// kind is added.
    /// </summary>
    public void SetupDragComponent(bool stack) {
        var cmps = _cardDragSlot.Element.gameObject.GetComponents<ADragHandler>();
        if (cmps.Length > 0) {
            if (cmps.Length == 1) {
                if (stack && cmps[0] is ADragCardHandler || !stack && cmps[0] != null)
                    return;
            }
                
            RemoveDragComponent();
        }
            
        if (_cardDragSlot.Element) {
            if (stack)
                _cardDragSlot.Element.gameObject.AddComponent<ADragCardHandler>();
            else
                _cardDragSlot.Element.gameObject.AddComponent<ADragHandler>();
        }
    }

    /// <summary>
    /// Unity's Destroy is deferred until the end of the frame, so GetComponents called again in the
    /// same frame may still list these handlers.
    /// </summary>
    public void RemoveDragComponent() {
        if (_cardDragSlot.Element) {
            var cmps = _cardDragSlot.Element.gameObject.GetComponents<ADragHandler>();
            foreach (var c in cmps)
                Destroy(c);
        }
    }

    /// <summary>
    /// The active slot ignores the card and config here; whether the card counts as selected is
    /// read back through IsSelectorActive from whether the slot holds an element.
    /// </summary>
    public void SelectCard() {
        _cardActiveSlot.Setup(true, null, null);
    }
        
    public void DeselectCard() {
        _cardActiveSlot.Setup(false, null, null);
    }

    public bool IsSelectorActive() {
        return _cardActiveSlot.Element != null;
    }
        
    public CardAbilityInfoDisplay GetAbilityElem() {
        if (_cardAbilitySlot.Element)
            return _cardAbilitySlot.Element;
        return null;
    }
        

    /// <summary>
    /// Unlike Setup, this bypasses the owned, unlocked and DefensePriority checks and shows or
    /// hides stealth directly.
    /// </summary>
    public void SetActiveStealth(bool value) {
        _cardStealthSlot.Setup(value, null, null);
    }

    /// <summary>
    /// Only toggles the ready state of an ability element that already exists; it never creates
    /// one.
    /// </summary>
    public void SetActiveAbility(bool value) {
        if (_cardAbilitySlot.Element) {
            _cardAbilitySlot.Element.SetReady(value);
        }
    }
        
    public Button GetAbilityButton() {
        if (_cardAbilitySlot.Element) {
            return _cardAbilitySlot.Element.Button;
        }
        return null;
    }
        
    #endregion

    #region Effects
    /// <summary>
    /// Every effect method below forwards to the effects element's display and silently does
    /// nothing when Setup did not request that element.
    /// </summary>
    internal void ShowUseAbility() {
        if (_cardEffectsSlot.Element) {
            _cardEffectsSlot.Element.display.ShowUseAbility();
        }
    }

    internal void ShowDamage(int damage) {
        if (_cardEffectsSlot.Element) {
            _cardEffectsSlot.Element.display.ShowDamage(damage);
        }
    }

    internal void ShowTauntBreak() {
        if (_cardEffectsSlot.Element) {
            _cardEffectsSlot.Element.display.ShowTauntBreak();
        }
    }

    internal void ShowHeal(int heal) {
        if (_cardEffectsSlot.Element) {
            _cardEffectsSlot.Element.display.ShowHeal(heal);
        }
    }

    internal void ShowStun(int value) {
        if (_cardEffectsSlot.Element) {
            _cardEffectsSlot.Element.display.ShowStun(value);
        }
    }

    internal void ShowPoisonIgnore() {
        if (_cardEffectsSlot.Element) {
            _cardEffectsSlot.Element.display.ShowPoisonIgnore();
        }
    }

    internal void ShowPoison(int value) {
        if (_cardEffectsSlot.Element) {
            _cardEffectsSlot.Element.display.ShowPoison(value);
        }
    }

    internal void ShowPoisonCure(int v) {
        if (_cardEffectsSlot.Element) {
            _cardEffectsSlot.Element.display.ShowPoisonCure(v);
        }
    }

    internal void ShowChangeStat(StatsType stats, int add) {
        if (_cardEffectsSlot.Element) {
            _cardEffectsSlot.Element.display.ShowChangeStat(stats, add);
        }
    }

    internal void ShowTauntSlideIn() {
        if (_cardEffectsSlot.Element) {
            _cardEffectsSlot.Element.display.ShowTauntSlideIn();
        }
    }

    internal void ShowStealthSlideIn() {
        if (_cardEffectsSlot.Element) {
            _cardEffectsSlot.Element.display.ShowStealthSlideIn();
        }
    }

    #endregion

    #region Model interation

    internal void UpdateAttributes(MatchStatsCard MatchCard) {
        if (_cardAttributesSlot.Element) {
            _cardAttributesSlot.Element.UpdateMatchValues (MatchCard);
        }
    }

    internal void UpdateAbility(MatchStatsCard MatchCard) {
        if (_cardAbilitySlot.Element) {
            _cardAbilitySlot.Element.UpdateMatchValues (MatchCard);
        }
    }

    /// <summary>
    /// Setup is called only when an element already exists, so passing true cannot bring back a
    /// badge that was never created.
    /// </summary>
    internal void UpdateNewCard(bool show) {
        if (_cardNewSlot.Element) {
            _cardNewSlot.Setup(show, null, null);
        }
    }

    /// <summary>
    /// Updates initiative, then attack, then health, so each stat refreshes together with its buff
    /// element.
    /// </summary>
    internal void UpdateStats(MatchStatsCard MatchCard, bool allowAnimatedHealth) {
        UpdateInitiative(MatchCard);

        UpdateAttack (MatchCard);
        UpdateHealth (MatchCard, allowAnimatedHealth );
    }

    internal void UpdateInitiative(MatchStatsCard MatchCard) {
        if (_cardStatsSlot.Element) {
            _cardStatsSlot.Element.SetInitiative (MatchCard);
        }
    }

    /// <summary>
    /// The attack buff is refreshed even when there is no stats element.
    /// </summary>
    internal void UpdateAttack(MatchStatsCard MatchCard) {
        if ( _cardStatsSlot.Element) {
            _cardStatsSlot.Element.SetAttack (MatchCard);
        }

        ShowAttackBuff (MatchCard);
    }

    internal void ShowAttackBuff(MatchStatsCard matchCard) {
        if (_cardAttackBuffSlot.Element) {
            _cardAttackBuffSlot.Element.Set (matchCard);
        }
    }

    /// <summary>
    /// The animate flag is passed straight to SetHealth, and the health buff is refreshed
    /// afterwards whether or not the stats element exists.
    /// </summary>
    public void UpdateHealth(MatchStatsCard MatchCard, bool animate) {
        if ( _cardStatsSlot.Element ) {
            _cardStatsSlot.Element.SetHealth ( MatchCard, animate );
        }

        ShowHealthBuff (MatchCard);
    }

    internal void ShowHealthBuff(MatchStatsCard matchCard) {
        if ( _cardHealthBuffSlot.Element ) {
            _cardHealthBuffSlot.Element.Set (matchCard);
        }
    }
    #endregion

    /// <summary>
    /// This getter and the two after it return null when the stats element is absent, for example
    /// when Setup ran with AllowStats false and the disabled-stats element was requested instead.
    /// </summary>
    public CardDetailInfoDisplay GetHealthElem ()   {
        if (_cardStatsSlot.Element)
            return _cardStatsSlot.Element.Health;
        return null;
    }

    public CardDetailInfoDisplay GetAttackElem ()   {
        if (_cardStatsSlot.Element)
            return _cardStatsSlot.Element.Attack;
        return null;
    }

    public CardDetailInfoDisplay GetInitiativeElem () {
        if (_cardStatsSlot.Element)
            return _cardStatsSlot.Element.Initiative;
        return null;
    }


}
