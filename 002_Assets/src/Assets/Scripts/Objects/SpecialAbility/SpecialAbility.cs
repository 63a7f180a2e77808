/*
 * Builds one special ability for a card and hands its behaviour to a concrete action object chosen
 * from the ability's action kind. The definition constructor picks and creates that action,
 * passing itself, the card definition and the level. The match constructor chains to it, then
 * stores the card and both teams, exposes an active-ability action on the card and, once the
 * card's level reaches the ability's unlock level, registers the action's listeners until the
 * card's before-die signal fires. The card-id constructor resolves the definition from a cached
 * card and sets no card or teams.
 */
using System;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.SpecialAbility.Actions;
using Assets.Scripts.Screens.LevelScreen;
using DorlaVia.Utils;
using strange.extensions.signal.impl;
using UnityEngine;
using Object = UnityEngine.Object;
#pragma warning disable 1591

namespace Assets.Scripts.Objects.SpecialAbility
{
    public class SpecialAbility
    {
        public SpecialAbilityInfo InfoAbility;

        /// <summary>
        /// Set only by the match constructor, so it stays null for abilities built from a card id
        /// or a definition alone.
        /// </summary>
        public global::Assets.Scripts.Graphic.LeveledCards.MatchStatsCard _player;
        
        private SpecialAbilityTrigger _trigger;
        private SpecialAbilityTarget _target;

        private global::Assets.Scripts.Objects.SpecialAbility.Actions.AAction _action;
        private int _level;

        public LevelTeamController PlayerTeam;
        public LevelTeamController OpponentTeam;


        /// <summary>
        /// The chained constructor runs first, so _action and _level already exist when this body
        /// runs. Example: card level 3 with AviableFromlevel 5 skips both registration and the
        /// before-die subscription, so the action never gets its listeners for this match.
        /// </summary>
        public SpecialAbility(global::Assets.Scripts.Graphic.LeveledCards.MatchStatsCard player, LevelTeamController playerTeam, LevelTeamController opponentTeam, SpecialAbilityInfo ability) : this(Singleton<LeveledCardPresets>.Instance.GetCardDefinition(player.card), player.Level, ability)
        {
            _player = player;

            PlayerTeam = playerTeam;
            OpponentTeam = opponentTeam;

            
            // The card keeps its own reference to an active action so it can trigger it directly;
            // passive actions are not handed over.
            if (_action is ActionActiveAbility)
            {
                _player.ActiveAbility = (ActionActiveAbility)_action;
            }

            if (_level >= ability.AviableFromlevel)
            {
                RegisterListeners();
                // Paired with the removal in OnPlayerEliminated, which takes this handler off the
                // signal again after the first elimination.
                _player.SignalBeforeDie.AddListener(OnPlayerEliminated);
            }
        }



        /// <summary>
        /// Same as the definition constructor but looks the definition up from the cached card for
        /// the given id.
        /// </summary>
        public SpecialAbility(CardID cardID, SpecialAbilityInfo ability, int playerLevel) : this(Card.GetCachedCard(cardID).Definition, playerLevel, ability)
        {
        }

        /// <summary>
        /// Starts enabled; only SetEnabled changes it, and Apply returns early while it is false.
        /// </summary>
        private bool _isEnabled = true;

        /// <summary>
        /// Normal constructor ability
        /// </summary>
        /// <param name="cardDef">definition of player</param>
        /// <param name="playerLevel">level of player</param>
        /// <param name="ability">ability</param>
        public SpecialAbility(CardDefinition cardDef, int playerLevel, SpecialAbilityInfo ability)
        {

            _level = playerLevel;
            InfoAbility = ability;

            // One case for each action kind. None only logs an error and leaves _action null,
            // which is why the listener helpers check for null. Any value without a case throws
            // ArgumentOutOfRangeException.
            switch (ability.Action)
            {
                case SpecialAbilityAction.Aim:
                    _action = new ActionAim(this, cardDef, playerLevel);

                    break;


                case SpecialAbilityAction.BattleCry:
                    _action = new ActionBattleCry(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Berseker:
                    _action = new ActionBerserker(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.CallOfDuty:
                    _action = new ActionCallOfDutty(this, cardDef, playerLevel);
                    break;


                case SpecialAbilityAction.Critical:
                    _action = new ActionCritical(this, cardDef, playerLevel);
                    break;
                    
                case SpecialAbilityAction.Curse:
                    _action = new ActionCurse(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Defense:
                    _action = new ActionDefense(this, cardDef, playerLevel);
                    break;
                    
                    
                case SpecialAbilityAction.DefenseStand:
                    _action = new ActionDefenseStand(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Nightmare:
                    _action = new ActionNightmare(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.FirstAid:
                    _action = new ActionFirstAid(this, cardDef, playerLevel);
                    break;
                    
                case SpecialAbilityAction.AllHeal:
                    _action = new ActionAllHeal(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Grow:
                    _action = new ActionGrow(this, cardDef, playerLevel);
                    break;
                    
                case SpecialAbilityAction.Heal:
                    _action = new ActionHeal(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.HeavenGate:
                    _action = new ActionHeavenGate(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Charge:
                    _action = new ActionCharge(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Kamikaze:
                    _action = new ActionKamikaze(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Poison:
                    _action = new ActionPoison(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Revive:
                    _action = new ActionRevive(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Sacrfice:
                    _action = new ActionSacrfice(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Weakness:
                    _action = new ActionWeakness(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Stun:
                    _action = new ActionStun(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Explosion:
                    _action = new ActionExplosion(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Shoot:
                    _action = new ActionShoot(this, cardDef, playerLevel);
                    break;
                    
                case SpecialAbilityAction.Antidote:
                    _action = new ActionAntidote(this, cardDef, playerLevel);
                    break;
                    
                case SpecialAbilityAction.SpeedUp:
                    _action = new ActionSpeedUp(this, cardDef, playerLevel);
                    break;
                    
                case SpecialAbilityAction.SpeedDown:
                    _action = new ActionSpeedDown(this, cardDef, playerLevel);
                    break;
                case SpecialAbilityAction.GassCloud:
                    _action = new ActionGassCloud(this, cardDef, playerLevel);
                    break;
                    
                case SpecialAbilityAction.Cleanse:
                    _action = new ActionCleanse(this, cardDef, playerLevel);
                    break;
                    
                case SpecialAbilityAction.Corrosive:
                    _action = new ActionCorrosive(this, cardDef, playerLevel);
                    break;
                    
                case SpecialAbilityAction.CorrosiveSplash:
                    _action = new ActionCorrosiveSplash(this, cardDef, playerLevel);
                    break;
                    
                case SpecialAbilityAction.None:
                    Debug.LogError($"None ability try add {cardDef.ID}");
                    break;
                      
                default:
                    throw new ArgumentOutOfRangeException(nameof(ability), ability.Action, "Unknown ability action");
                    
            }
        }

        public AAction Action => _action;

        public MatchStatsCard Player {

            get { return _player; }
        }

        /// <summary>
        /// Asking for the state the ability is already in logs an error and changes nothing.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            if (enabled == _isEnabled)
            {
                Debug.LogError("Ability already enabled/disabled");
                return;
            }

            _isEnabled = enabled;
        }

        void OnPlayerSelected()
        {
            Apply();
        }

        void OnPlayerDeselected()
        {
            Remove();
        }

        /// <summary>
        /// Runs on the card's before-die signal: it unregisters the action's listeners and then
        /// unsubscribes itself, so later signals no longer reach this ability.
        /// </summary>
        void OnPlayerEliminated()
        {
            Remove();

            UnregisterListeners();
            _player.SignalBeforeDie.RemoveListener(OnPlayerEliminated);
        }

        /// <summary>
        /// Forwards to the action; does nothing when the ability kind was None and no action was
        /// created.
        /// </summary>
        void RegisterListeners()
        {
            if (_action != null)
            {
                _action.RegisterListeners();
            }
        }

        void UnregisterListeners()
        {
            if (_action != null)
            {
                _action.UnregisterListeners();
            }
        }



        void Remove()
        {
        }

        void Apply()
        {
            if (!_isEnabled)
            {
                return;
            }
        }
        void Apply(float newHealth, float maxHealth, float difference)
        {
            Apply();
        }



        void Apply(Vector2 reflectNormal, Vector2 ballVelocity, Vector2 contactPoint)
        {
            Apply();
        }

        void ApplyOnHitPowerup()
        {
        }
        
        
        /// <summary>
        /// An ability counts as active when its action kind has an entry in the avatar definition's
        /// ability sprite list; a null info returns false.
        /// </summary>
        internal static bool IsActiveAbility(SpecialAbilityInfo specialAbilityInfo)
        {
            if(null == specialAbilityInfo) return false;

            var finded = Singleton<LeveledCardPresets>.Instance.AvatarsDefinition.AbilitiesSprites.FindIndex(x => x.AbilityID == specialAbilityInfo.Action);

            return finded != -1;
        }

        /// <summary>
        /// Delegates to the action, which builds the description parameters for the given level and
        /// level-up view.
        /// </summary>
        public DescParamText GetParamsAction(int level, bool isLevelUp)
        {
            return _action.GetDescParam(level, isLevelUp);
            
        }
    }
}
