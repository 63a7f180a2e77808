/*
 * When the owner card is about to die, heals the cards its splash reaches on its own team by a
 * level-dependent amount. RegisterListeners hooks Apply to the card's before-die signal and
 * UnregisterListeners removes it. Apply gathers the targets and plays a heal effect on each;
 * ApplyAfterCast heals every stored target. ParseData fills the per-level values from JSON, and
 * GetDescParam turns them into description text.
 */
using System;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using PlayFab.Json;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionHeavenGate : AAction
    {
        protected int _ActualValue;
        /// <summary>
        /// Heal amounts per ability level, read at the ability level clamped into the array.
        /// </summary>
        protected int[] _levelsValue;

        private MatchCardController[] _targets;

        public ActionHeavenGate(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel)
            : base(parentAbility, cardDef, playerLevel)
        {
            // Ability level counts from the unlock level: player level 3 with AviableFromlevel 1
            // gives 2, and with only two values the clamp picks index 1. The value is set only if
            // _levelsValue already holds entries here; otherwise _ActualValue stays 0.
            _abilityLevel = playerLevel - parentAbility.InfoAbility.AviableFromlevel;
            if (_levelsValue != null && _levelsValue.Length > 0)
            {
                int actualLevelIndex = UnityEngine.Mathf.Clamp(_abilityLevel, 0, _levelsValue.Length - 1);
                this._ActualValue = _levelsValue[actualLevelIndex];
            }
        }

        public override void RegisterListeners() {
            parentAbility.Player.SignalBeforeDie.AddListener(CallApply);
        }

        public override void UnregisterListeners()
        {
            parentAbility.Player.SignalBeforeDie.RemoveListener(CallApply);
        }

        private void CallApply()
        {
            Apply();
        }

        public override bool Apply() {
            if (parentAbility == null)
                return false;

            MatchCardController self = parentAbility.PlayerTeam.GetMatchCardControllerByMatchStatsCard(parentAbility.Player);

            if (self)
            {

                _targets = parentAbility.PlayerTeam.GetSplashAffected(self);

                for (int i = 0; i < _targets.Length; i++)
                {
                    // Only the first target's effect uses the default third argument; every later
                    // one passes false.
                    if (i == 0)
                    {
                        UseCastFriendlyEffect(_targets[i], AbilityEffectType.Heal);
                    }
                    else
                    {
                        UseCastFriendlyEffect(_targets[i], AbilityEffectType.Heal, false);
                    }
                }
                return true;

            }
            else
                UnityEngine.Debug.LogError("Not found self if heaven gate");

            return false;
        }

        public override void ApplyAfterCast() {
            for (int i = 0; i < _targets.Length; i++)
                _targets[i].TakeHeal(_ActualValue);
        }

        protected override void ParseData(string data)
        {
            JsonObject json = (JsonObject)JsonWrapper.DeserializeObject(data);

            if (json.ContainsKey("Value"))
            {
                // A "Value" entry that is not a JSON array leaves _levelsValue unchanged; each
                // element goes through Convert.ToInt32.
                JsonArray values = json["Value"] as JsonArray;
                if (values != null)
                    _levelsValue = values.ConvertAll<int>(Convert.ToInt32).ToArray();
            }
        }

        public override DescParamText GetDescParam(int level, bool isLevelUp)
        {
            if (_levelsValue == null || _levelsValue.Length == 0)
                return new DescParamText(_ActualValue.ToString(), string.Empty, string.Empty, string.Empty, string.Empty);
            int actualLevelIndex = UnityEngine.Mathf.Clamp(_abilityLevel, 0, _levelsValue.Length - 1);

            // Turning isLevelUp off for a negative level keeps the unclamped _abilityLevel from
            // indexing the array below zero.
            if (_abilityLevel < 0)
                isLevelUp = false;

            string value = _levelsValue[actualLevelIndex].ToString();
 
            // With values [10, 15, 12]: level 0 shows 10 with a colored +5, level 1 shows 15 with
            // a colored -3, and level 2 has no next entry so it shows just 12.
            if (isLevelUp && _levelsValue.Length > _abilityLevel + 1)
            {
                int levelDifference = _levelsValue[_abilityLevel + 1] - _levelsValue[_abilityLevel];
                if (levelDifference > 0)
                {
                    value = string.Format("{0} <color=#bada55>+{1}</color>", value, levelDifference);
                }
                if (levelDifference < 0)
                {
                    value = string.Format("{0} <color=#bada55>-{1}</color>", value, UnityEngine.Mathf.Abs(levelDifference));
                }
            }

            return new DescParamText(value, string.Empty, string.Empty, string.Empty, string.Empty);
        }

    }
}
