/*
 * Passive ability that gives its owner a one-time attack bonus at the start of its first turn and
 * takes it back after the next attack. ApplyChange runs on the owner's start-turn signal: it adds
 * _ActualValue damage, sets DelayStartTurn on the card and raises both flags. Apply runs on the
 * after-attack signal and removes the same amount once. ParseData reads per-level values from "V",
 * and GetDescParam shows the chosen value with its level-up delta.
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
    public class ActionCharge : AAction
    {
        /// <summary>
        /// _charge is true while the bonus is active. _charged stays true once set, so the bonus is
        /// granted only once per instance.
        /// </summary>
        private bool _charge;
        private bool _charged;

        private int[] _levelsValue;
        private int _ActualValue;

        public ActionCharge(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel)
        {
            // Uses the same clamped level lookup as the other actions; when "V" is missing or
            // empty, the value stays 0.
            _abilityLevel = playerLevel - parentAbility.InfoAbility.AviableFromlevel;

            if (_levelsValue != null && _levelsValue.Length > 0)
            {
                int i = Mathf.Clamp(_abilityLevel, 0, _levelsValue.Length - 1);
                _ActualValue = _levelsValue[i];
            }
        }

        public override void RegisterListeners()
        {
            parentAbility.Player.SignalOnStartTurn.AddListener(ApplyChange);
            parentAbility.Player.SignalAfterAttack.AddListener(CallApply);
        }

        private void ApplyChange()
        {
            if (!_charged)
            {
                if (parentAbility != null)
                {

                    MatchCardController card = parentAbility.PlayerTeam.GetMatchCardControllerByMatchStatsCard(parentAbility.Player);
                    if (card)
                    {
                        card.View.ShowUseAbility();
                        card.AddStats(StatsType.Damage, _ActualValue, true);
                        card.DelayStartTurn = true;
                        _charge = true;
                        _charged = true;
                    }
                    else
                    {
                        Debug.LogError("Not found self, charge");
                    }
                }
            }
        }

        public override void UnregisterListeners()
        {
            parentAbility.Player.SignalAfterAttack.RemoveListener(CallApply);
            parentAbility.Player.SignalOnStartTurn.RemoveListener(ApplyChange);
        }

        private void CallApply()
        {
            Apply();
        }

        public override bool Apply()
        {
            // Without an active charge, an attack leaves stats alone, both before the first start
            // of turn and after the bonus is removed. Example: a value of 5 gives +5 damage at
            // turn start and -5 after the following attack.
            if (!_charge || parentAbility == null)
            {
                return false;
            }

            MatchCardController card = parentAbility.PlayerTeam.GetMatchCardControllerByMatchStatsCard(parentAbility.Player);
            if (card)
            {
                card.AddStats(StatsType.Damage, (-1) * _ActualValue, true);
                _charge = false;
                return true;
            }

            Debug.LogError("Not found self, charge");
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
        }

        public override DescParamText GetDescParam(int level, bool isLevelUp)
        {
            // Assumes that _levelsValue has at least one entry. A negative level shows no delta.
            int k = Mathf.Clamp(_abilityLevel, 0, _levelsValue.Length - 1);
            if (_abilityLevel < 0)
                isLevelUp = false;

            string text_param1 = _levelsValue[k].ToString();

            if (isLevelUp && _levelsValue.Length > (_abilityLevel + 1))
            {
                int diff = (_levelsValue[(_abilityLevel + 1)] - _levelsValue[_abilityLevel]);
                if (diff > 0) text_param1 = string.Format("{0} <color=#bada55>+{1}</color>", text_param1, diff);
                if (diff < 0) text_param1 = string.Format("{0} <color=#bada55>-{1}</color>", text_param1, Mathf.Abs(diff));
            }

            return new DescParamText(text_param1, string.Empty, string.Empty, string.Empty, string.Empty);
        }

    }
}
