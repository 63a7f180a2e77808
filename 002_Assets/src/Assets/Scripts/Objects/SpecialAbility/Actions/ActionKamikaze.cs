/*
 * When the owner card is about to die, deals a level-dependent amount of damage to every card
 * PlayerTeam.GetAllAffected returns. The before-die signal is hooked in RegisterListeners and
 * released in UnregisterListeners. Apply collects the targets and plays an enemy effect on each;
 * ApplyAfterCast damages all of them and clears the array. ParseData reads the per-level values
 * from JSON, and GetDescParam describes them with the change to the next level.
 */
using System;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using PlayFab.Json;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionKamikaze : AAction
    {
        protected int _ActualValue;
        /// <summary>
        /// Damage amounts per ability level, read at the ability level clamped into the array.
        /// </summary>
        protected int[] _levelsValue;

        private MatchCardController[] _targets;

        public ActionKamikaze(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel)
            : base(parentAbility, cardDef, playerLevel)
        {
            // Player level minus the unlock level gives the ability level, e.g. 4 minus 2 is 2.
            // _ActualValue is set only if _levelsValue already holds entries here; otherwise it
            // stays 0.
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

        public void CallApply()
        {
            Apply();
        }

        public override bool Apply() {
            if (parentAbility == null)
                return false;

            _targets = parentAbility.PlayerTeam.GetAllAffected(null);

            // A null result logs an error and returns false; an empty array still returns true
            // with nothing cast.
            if (_targets != null)
            {
                for (int i = 0; i < _targets.Length; i++)
                {
                    // Only the first target's effect uses the default third argument; the rest
                    // pass false.
                    if (i == 0)
                    {
                        UseCastEnemyEffect(_targets[i], AbilityEffectType.StatDecrease);
                    }
                    else
                    {
                        UseCastEnemyEffect(_targets[i], AbilityEffectType.StatDecrease, false);
                    }
                }
                return true;

            }
            else
                UnityEngine.Debug.LogError("Not found self, kamikaze");

            return false;
        }

        public override void ApplyAfterCast() {
            for (int i = 0; i < _targets.Length; i++)
                _targets[i].TakeDamage(_ActualValue, null, false);

            _targets = null;
        }

        protected override void ParseData(string data)
        {
            JsonObject json = (JsonObject)JsonWrapper.DeserializeObject(data);

            if (json.ContainsKey("Value"))
            {
                // A non-array "Value" entry leaves _levelsValue unchanged; each element is
                // converted with Convert.ToInt32.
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

            // A negative level would index below zero in the level-up branch, so isLevelUp is
            // turned off for it.
            if (_abilityLevel < 0)
                isLevelUp = false;

            string value = _levelsValue[actualLevelIndex].ToString();

            // With values [4, 6, 6]: level 0 shows 4 with a colored +2, while level 1 shows just 6
            // because a zero difference adds no suffix.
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
