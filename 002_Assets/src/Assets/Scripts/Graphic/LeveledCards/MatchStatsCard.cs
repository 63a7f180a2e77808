using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.SpecialAbility;
using Assets.Scripts.Screens.LevelScreen;
using DorlaVia.Utils;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Graphic.LeveledCards
{
    /// <summary>
    /// One card's state for a single match. It starts from the card definition at the card's level
    /// (health and attack scaled by level), and the match code then changes its stats directly.
    /// The card's ability at AbilitySelected is bound to it on creation.
    /// </summary>
    public class MatchStatsCard
    {
        public CardID card;
        public int Level;
        public string AltName;
        public int AbilitySelected;
        public PlayerClassTag Class;
        public TeammateInfo Teammate;

        public int Health;
        public int MaxHealth;
        public int Attack;
        public int Armor;
        public int Shield;
        public int LifeDrain;
        public int Spike;
        public int Initiative;
        public int AttacksNum;
        public int Poison;
        public int Stun;
        /// <summary>
        /// 1 taunt, -1 stealth, 0 neither.
        /// </summary>
        public int DefensePriority;
        public int TauntBreak;
        public int SwitchLeft;
        public PlayerAttackType AttackType;
        public bool IgnoreTaunt;
        public bool StealthHunter;
        public bool IgnorePoison;
        public bool UsedTeammateBonus;

        public MatchCardController Controller;
        public SpecialAbility Ability;
        public ActionActiveAbility ActiveAbility { get; set; }

        public Signal SignalOnStartTurn { get; } = new Signal();
        public Signal SignalOnEndTurn { get; } = new Signal();
        public Signal SignalBeforeAttack { get; } = new Signal();
        public Signal SignalAfterAttack { get; } = new Signal();
        public Signal SignalBeforeDie { get; } = new Signal();
        public Signal<int> SignalAfterTakeDamage { get; } = new Signal<int>();
        public Signal<MatchStatsCard> SignalChangeTarget { get; } = new Signal<MatchStatsCard>();

        private readonly int _baseAttack;
        private readonly int _baseArmor;
        private readonly int _fullSwitchNum;
        private MatchStatsCard _selectedTargetCard;

        public MatchStatsCard(CardID cardID, int level, LevelTeamController own, LevelTeamController other, string altName, int abilityIndex)
        {
            card = cardID;
            Level = level;
            AltName = altName;
            AbilitySelected = abilityIndex;

            CardDefinition definition = Singleton<LeveledCardPresets>.Instance.GetCardDefinition(cardID);
            CardUpgradeConstants.FighterLevelStats levelStats = CardUpgradeConstants.GetFighterLevelStats(cardID, level);

            Class = definition.ClassTag;
            Teammate = definition.Teammate;

            MaxHealth = levelStats.Health;
            Health = MaxHealth;
            Attack = levelStats.Damage;
            Armor = definition.Armor;
            Shield = definition.Shield;
            LifeDrain = definition.LifeDrain;
            Spike = definition.Spike;
            Initiative = definition.Initiative;
            AttacksNum = definition.NumOfAttack;
            DefensePriority = definition.DefensePriority;
            TauntBreak = definition.TauntBreak;
            AttackType = definition.AttackType;
            IgnoreTaunt = definition.IgnoreTaunt;
            StealthHunter = definition.StealthHunter;
            IgnorePoison = definition.IgnorePoison;

            _baseAttack = Attack;
            _baseArmor = Armor;
            _fullSwitchNum = definition.FullSwitchNum;
            SwitchLeft = _fullSwitchNum;

            // The ability binds itself to this card's signals, and an active one sets
            // ActiveAbility, so the card must be complete before this line.
            SpecialAbilityInfo abilityInfo = definition.GetSpecialAbility(abilityIndex);
            if (abilityInfo != null)
            {
                Ability = new SpecialAbility(this, own, other, abilityInfo);
            }
        }

        /// <summary>
        /// The enemy card this card attacks next. A change is announced through SignalChangeTarget.
        /// </summary>
        public MatchStatsCard SelectedTargetCard
        {
            get { return _selectedTargetCard; }
            set
            {
                if (_selectedTargetCard == value)
                {
                    return;
                }

                _selectedTargetCard = value;
                SignalChangeTarget.Dispatch(value);
            }
        }

        /// <summary>
        /// The lowest attack a card can be brought to, and the least damage a non-pure hit deals
        /// after armor.
        /// </summary>
        public int GetMminimalAttackValue()
        {
            return 1;
        }

        /// <summary>
        /// Attack gained (or lost, when negative) during the match, compared with the card's level
        /// attack.
        /// </summary>
        public int GetAddedAttackValue()
        {
            return Attack - _baseAttack;
        }

        /// <summary>
        /// Armor gained (or lost, when negative) during the match, compared with the definition.
        /// </summary>
        public int GetAddedArmorValue()
        {
            return Armor - _baseArmor;
        }

        /// <summary>
        /// The part of value that can really be added to Attack, since attack never drops below the
        /// minimal value. Example: attack 3 given -5 gives -2.
        /// </summary>
        public int GetAttackValueToAdd(int value)
        {
            return Mathf.Max(Attack + value, GetMminimalAttackValue()) - Attack;
        }

        /// <summary>
        /// Gives back the full number of switches of the card's definition.
        /// </summary>
        public void ResetSwitch()
        {
            SwitchLeft = _fullSwitchNum;
        }
    }
}
