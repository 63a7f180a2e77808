/*
 * Passive ability that fires once, when its owner survives a hit but falls below a set share of
 * its maximum health. It then adds attack to the owner, plus a third of that amount as armor.
 * ParseData reads per-level values from "V" and per-level percentages from "P", and the
 * constructor picks this level's entries with a clamped index. RegisterListeners hooks Event to
 * the owner's after-damage signal; Event checks the threshold and Apply grants the stats.
 * GetDescParam formats the same numbers as text.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.SpecialAbility.Actions;
using PlayFab.Json;
using Assets.Scripts.Graphic;
using System;
using Assets.Scripts.Managers;
using UnityEngine;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionBerserker : AAction
    {
        protected int _actualPercent;
        protected int _actualValue;
        protected int[] _levelsValue;
        protected int[] _percentValue;
        /// <summary>
        /// Apply sets this flag and nothing here clears it, so the bonus is granted at most once
        /// per instance.
        /// </summary>
        private bool _used = false;

        public ActionBerserker(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel)
        {
            // Uses the same clamped level lookup as ActionActiveAbility. When an array is missing
            // or empty, the matching value stays 0.
            _abilityLevel = playerLevel - parentAbility.InfoAbility.AviableFromlevel;


            if (_levelsValue != null && _levelsValue.Length > 0)
            {
                int i = Mathf.Clamp(_abilityLevel, 0, _levelsValue.Length - 1);
                _actualValue = _levelsValue[i];
            }

            if (_percentValue != null && _percentValue.Length > 0)
            {
                int i = Mathf.Clamp(_abilityLevel, 0, _percentValue.Length - 1);
                _actualPercent = _percentValue[i];
            }
        }

        public override void RegisterListeners()
        {
            parentAbility.Player.SignalAfterTakeDamage.AddListener(Event);
        }

        public override void UnregisterListeners()
        {
            parentAbility.Player.SignalAfterTakeDamage.RemoveListener(Event);
        }

        public void Event(int attack)
        {
            if (!_used)
            {
                // Fires only while the owner is alive and strictly below the threshold. Example:
                // MaxHealth 40 at 25 percent gives 10, so health 9 fires, while health 10 or 0
                // does not.
                if ((parentAbility.Player.MaxHealth * (_actualPercent/100f)) > parentAbility.Player.Health && parentAbility.Player.Health > 0)
                {
                    Apply();
                }
            }
        }

        public override bool Apply()
        {
            if (parentAbility == null)
            {
                return false;
            }

            MatchCardController card = parentAbility.PlayerTeam.GetMatchCardControllerByMatchStatsCard(parentAbility.Player);
            if (card)
            {
                card.View.ShowUseAbility();
                // Armor uses integer division, so a value of 10 gives +3 armor and +10 attack.
                card.AddStats(StatsType.Armor, _actualValue / 3, false);
                card.AddStats(StatsType.Damage, _actualValue, false);
                _used = true;
                return true;
            }
            Debug.LogError("Not found self, berserker");
            return false;
        }

        protected override void ParseData(string data)
        {
            var jsonData = (JsonObject)JsonWrapper.DeserializeObject(data);

            if (jsonData.ContainsKey("V"))
            {
                var v = jsonData["V"] as JsonArray;
                if (v != null) _levelsValue = v.ConvertAll(Convert.ToInt32).ToArray();
            }
            if (jsonData.ContainsKey("P"))
            {
                var v = jsonData["P"] as JsonArray;
                if (v != null) _percentValue = v.ConvertAll(Convert.ToInt32).ToArray();
            }
        }

        public override DescParamText GetDescParam(int level, bool isLevelUp)
        {
            // Assumes that _levelsValue and _percentValue each hold at least one entry. The
            // percent text shows _actualPercent, not an entry picked for this call.
            int k = Mathf.Clamp(_abilityLevel, 0, _levelsValue.Length - 1);

            if (_abilityLevel < 0)
                isLevelUp = false;

            int power = _levelsValue[k];
            string textAttack = power.ToString();
            string textArmor = (power / 3).ToString();
            string textPercent = _actualPercent.ToString() + "%";

            if (isLevelUp)
            {
                if (_levelsValue.Length > (_abilityLevel + 1))
                {
                    int pow = _levelsValue[(_abilityLevel + 1)];
                    int diff = (pow - power);
                    if (diff > 0) textAttack = string.Format("{0} <color=#bada55>+{1}</color>", textAttack, diff);
                    else if (diff < 0) textAttack = string.Format("{0} <color=#bada55>-{1}</color>", textAttack, Mathf.Abs(diff));

                    // The armor delta compares the integer thirds. So 10 to 14 shows +1 (3 to 4),
                    // while 10 to 11 shows no armor change.
                    diff = ((pow / 3) - (power / 3));
                    if (diff > 0) textArmor = string.Format("{0} <color=#bada55>+{1}</color>", textArmor, diff);
                    else if (diff < 0) textArmor = string.Format("{0} <color=#bada55>-{1}</color>", textArmor, Mathf.Abs(diff));
                }

                if (_percentValue.Length > (_abilityLevel + 1))
                {
                    int diff = (_percentValue[(_abilityLevel + 1)] - _percentValue[_abilityLevel]);
                    if (diff > 0) textPercent = string.Format("{0} <color=#bada55>+{1}</color>", textPercent, diff);
                    if (diff < 0) textPercent = string.Format("{0} <color=#bada55>-{1}</color>", textPercent, Mathf.Abs(diff));
                }
            }
            // The slots are filled in the order armor, attack, percent.
            return new DescParamText(textArmor, textAttack, textPercent, string.Empty, string.Empty);
        }
    }
}
