/*
 * Holds one fighter's match stats (health, damage and armor), built from its card setup and level,
 * and turns hits from abilities and goals into health loss. Each stat change is pushed to C#
 * events, and health changes also go to the owning PlayerController while this player is the
 * selected one. Selection state comes from the controller's OnPlayerSelected broadcast, which the
 * constructor subscribes to once. Health reaching zero eliminates the player, and raising it
 * afterwards revives them.
 */
using System;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.Objects.SpecialAbility;
using Assets.Scripts.Screens.LevelScreen;
using DorlaVia.Utils;
using UnityEngine;

[Serializable]
public class MatchPlayer
{
    // -----[DELEGATE METHODS]-----
    public delegate void OnArmorChangedAction(float newValue, float startingValue);
    public delegate void OnDamageChangedAction(float newValue, float startingValue);
    public delegate void OnDamagedByHitAction();
    public delegate void OnDeselectedAction();
    public delegate void OnEliminatedAction();
    public delegate void OnHealthChangedAction(float newValue, float maxHealth, float difference);
    public delegate void OnRevivedAction();
    public delegate void OnSelectedAction();

    // -----[MEMBERS]-----
    private float _health;
    private float _damage;
    private float _armor;
    private PlayerController _playerController;
    private bool _isCurrentPlayer;
    private bool _isEliminated;
    private bool _listenersRegistered;

    private SpecialAbility _specialAbility;

    public float GoalMultiplierOutgoing = 1;
    public float GoalMultiplierIncoming = 1;

    private float _scale = 1;

    // ---- [PROPERTIES]-----
    public LevelCardSetup CardSetup { get; private set; }
    public CardID CardID
    {
        get { return CardSetup != null ? CardSetup.CardID : CardID.Undefined; }
    }
    public PlayerAvatarDefinition Avatar { get; private set; }

    public float Health
    {
        get { return _health; }
        // The difference is taken after clamping, so setting -20 at 30 health stores 0 and reports
        // -30. Listeners run before the elimination check, and each set below 0.01 calls Eliminate
        // again, even for a player who is already eliminated.
        set
        {
            // clamp
            value = Mathf.Max(value, 0);

            // store difference for listeners
            float difference = value - _health;
            _health = value;

            if (OnHealthChanged != null)
                OnHealthChanged(value, HealthMax, difference);

            if (_isCurrentPlayer)
                _playerController.OnCurrentPlayerHealthChanged(value, HealthMax, difference);

            if (Mathf.Abs(value) < 0.01f)
                Eliminate();
            else if (_isEliminated)
                Revive();
        }
    }
    public float HealthMax { get; set; }

    public float Damage
    {
        get { return _damage; }
        // The sound hook receives the new and previous values before the store, and listeners get
        // the new value along with the starting one for comparison.
        set
        {
            PlayStatChangeSound(value, _damage);

            _damage = value;
            if (OnDamageChanged != null)
                OnDamageChanged(value, StartingDamage);
        }
    }

    public float Scale
    {
        get { return _scale; }
    }

    public float Armor
    {
        get { return _armor; }
        set
        {
            PlayStatChangeSound(value, _armor);

            _armor = value;
            if (OnArmorChanged != null)
                OnArmorChanged(value, StartingArmor);
        }
    }

    public bool IsCurrentPlayer
    {
        get { return _isCurrentPlayer; }
    }
    public bool IsEliminated
    {
        get { return _isEliminated; }
    }

    public float StartingDamage { get; private set; }
    public float StartingArmor { get; private set; }

    public PlayerController PlayerController { get { return _playerController; } }
    public SpecialAbility SpecialAbility { get { return _specialAbility; } }

    // -----[EVENTS]-----
    public event OnHealthChangedAction OnHealthChanged;
    public event OnDamageChangedAction OnDamageChanged;
    public event OnDamageChangedAction OnArmorChanged;
    public event OnDamagedByHitAction OnDamagedByHit;
    public event OnSelectedAction OnSelected;
    public event OnDeselectedAction OnDeselected;
    public event OnEliminatedAction OnEliminated;
    public event OnRevivedAction OnRevived;

    // -----[CONSTRUCTORS]-----
    public MatchPlayer(PlayerController playerController, LevelCardSetup cardSetup, PlayerController opponentTeam)
    {
        _playerController = playerController;

        // Armor and avatar come from the card preset, while health and damage depend on the card's
        // level through CardUpgradeConstants.
        var cardDef = Singleton<LeveledCardPresets>.Instance.GetCardDefinition(cardSetup.CardID);

        // Base card stats to all cards depending on player level
        CardUpgradeConstants.FighterLevelStats levelStats = CardUpgradeConstants.GetFighterLevelStats(cardSetup.CardID, cardSetup.Level);

        // HealthMax is assigned first because the Health setter passes it to listeners. That
        // setter also runs the elimination check, so a level health below 0.01 marks the player
        // eliminated during construction.
        HealthMax = levelStats.Health;
        Health = levelStats.Health;
        // Damage and armor go straight to the fields, which skips the setters' sound hook and
        // events.
        _damage = levelStats.Damage;
        _armor = cardDef.Armor;

        StartingDamage = levelStats.Damage;
        StartingArmor = cardDef.Armor;

        CardSetup = cardSetup;
        Avatar = cardDef.AvatarDefinition;

        Subscribe();
    }

    // -----[UNITY METHODS]-----
    private void OnEnable()
    {
        Subscribe();
    }

    private void OnDisable()
    {
        Unsubscribe();
    }

    // -----[CALLBACKS]-----

    public void DamageByHit(float damage)
    {
    }

    /// <summary>
    /// Armor is the fraction of damage blocked, so armor 0.25 against 40 damage costs 30 health.
    /// Players already at zero health are skipped.
    /// </summary>
    public void DamageByAbility(float damage)
    {
        // dead player can't be hit by ability
        if (Health > 0)
            Health -= (1 - Armor) * damage;
    }

    /// <summary>
    /// There is no alive check here. The incoming goal multiplier scales the hit, so armor 0.2,
    /// multiplier 1.5 and damage 10 cost 12 health.
    /// </summary>
    public void DamageByGoal(float damage)
    {
        Health -= (1 - Armor) * GoalMultiplierIncoming * damage;
    }

    // ----- [METHODS] -----
    private void Subscribe()
    {
        // _listenersRegistered keeps repeated Subscribe calls from adding the handler twice, and
        // Unsubscribe only removes a handler that was added.
        if (_playerController != null && !_listenersRegistered)
        {
            _playerController.OnPlayerSelected += OnPlayerSelected;
            _listenersRegistered = true;
        }
    }

    private void Unsubscribe()
    {
        if (_playerController != null && _listenersRegistered)
        {
            _playerController.OnPlayerSelected -= OnPlayerSelected;
            _listenersRegistered = false;
        }
    }

    /// <summary>
    /// This method is public, so callers can eliminate a player without touching Health. The
    /// controller hears of it only when this is the selected player.
    /// </summary>
    public void Eliminate()
    {
        _isEliminated = true;

        if (OnEliminated != null)
            OnEliminated();

        if (_isCurrentPlayer)
            _playerController.OnCurrentPlayerEliminated();
    }

    private void Revive()
    {
        _isEliminated = false;

        if (OnRevived != null)
            OnRevived();
    }

    /// <summary>
    /// Only transitions raise events: selecting a player who is already current, or deselecting one
    /// who is not, does nothing.
    /// </summary>
    private void OnPlayerSelected(MatchPlayer player, MatchPlayer prevPlayer)
    {
        if (player == this && !_isCurrentPlayer)
        {
            _isCurrentPlayer = true;

            if (OnSelected != null)
                OnSelected();
        }
        else if (player != this && _isCurrentPlayer)
        {
            _isCurrentPlayer = false;
            if (OnDeselected != null)
                OnDeselected();
        }
    }

    private void PlayStatChangeSound(float newValue, float oldValue)
    {
    }
}
