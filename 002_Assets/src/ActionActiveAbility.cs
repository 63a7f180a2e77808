/*
 * Base for abilities the owner triggers that then wait a number of turns before they can be used
 * again. ParseData fills per-level arrays from the "V" (values) and "C" (cooldowns) keys of the
 * ability's JSON data, and the constructor picks this level's value and cooldown from them with a
 * clamped index. Each subclass overrides Apply to pick and store its targets, play the cast
 * visuals and call base.Apply to start the cooldown; ApplyAfterCast later applies the effect to
 * those stored targets. Once RegisterListeners has subscribed, each end of the owner's turn ticks
 * the cooldown down. GetDescParam and the static GetCooldownFromData turn the same arrays into
 * description text and a cooldown for a given level.
 */
using System;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.SpecialAbility;
using Assets.Scripts.Objects.SpecialAbility.Actions;
using PlayFab.Json;
using UnityEngine;

public abstract class ActionActiveAbility : AAction
{
    /// <summary>
    /// Starts at 2 turns and keeps that value unless a non-empty "C" array is already set when the
    /// constructor body runs.
    /// </summary>
    private int _fullCooldown = 2;
    public int Cooldown;
    public bool DirtCooldown;
    protected int _ActualValue;
    protected int[] _levelsValue;
    protected int[] _levelsCooldown;
    protected bool _used;

    public ActionActiveAbility(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel)
        : base(parentAbility, cardDef, playerLevel)
    {
        // Counts the levels past the one where the ability unlocks, and can be negative, so every
        // array lookup clamps it. Example: player level 5 with unlock level 3 gives index 2, and
        // the array [4,3,2] yields 2.
        _abilityLevel = playerLevel - parentAbility.InfoAbility.AviableFromlevel;


        if (_levelsCooldown != null && _levelsCooldown.Length > 0)
        {
            int i = Mathf.Clamp(_abilityLevel, 0, _levelsCooldown.Length - 1);
            _fullCooldown = _levelsCooldown[i];
        }

        // The current cooldown starts at the full value rather than at zero.
        Cooldown = _fullCooldown;

        // When "V" is missing or empty, _ActualValue keeps its default of 0.
        if (_levelsValue != null && _levelsValue.Length > 0)
        {
            int i = Mathf.Clamp(_abilityLevel, 0, _levelsValue.Length - 1);
            _ActualValue = _levelsValue[i];
        }
    }

    public int FullCooldown {
        get {
            return _fullCooldown;
        }
        protected set {
            _fullCooldown = value;
        }
    }

    public override void RegisterListeners()
    {
        parentAbility.Player.SignalOnEndTurn.AddListener(DecreaseCooldown);
    }

    /// <summary>
    /// Marks the use and restarts the cooldown. It always returns true, so subclasses call it only
    /// after finding a target and return its result.
    /// </summary>
    public override bool Apply()
    {
        _used = true;
        ResetCooldown();
        return true;
    }

    /// <summary>
    /// The first end of turn after a use only clears _used, so the freshly reset cooldown is not
    /// cut on the turn of the cast. Example: a full cooldown of 2 stays 2 after the cast turn, then
    /// drops to 1, then to 0, and never goes below zero. The ability view is refreshed on ticking
    /// turns only.
    /// </summary>
    private void DecreaseCooldown()
    {
        if (_used)
        {
            _used = false;
        }
        else
        {
            Cooldown = Mathf.Max(Cooldown - 1, 0);
            parentAbility?.Player?.Controller?.UpdateAbility();
        }
    }

    public void ResetCooldown()
    {
        Cooldown = _fullCooldown;
    }

    public override void UnregisterListeners()
    {
        parentAbility.Player.SignalOnEndTurn.RemoveListener(DecreaseCooldown);
    }

    protected override void ParseData(string data)
    {
        // The cast throws if the parsed root is not a JSON object. A missing key or a non-array
        // value leaves the matching array unchanged, and each element goes through
        // Convert.ToInt32.
        var jsonData = (JsonObject)JsonWrapper.DeserializeObject(data);

        if (jsonData.ContainsKey("V"))
        {
            var v = jsonData["V"] as JsonArray;
            if (v != null) _levelsValue = v.ConvertAll(Convert.ToInt32).ToArray();
        }
        if (jsonData.ContainsKey("C"))
        {
            var v = jsonData["C"] as JsonArray;
            if (v != null) _levelsCooldown = v.ConvertAll(Convert.ToInt32).ToArray();
        }
    }

    /// <summary>
    /// Parses the cooldown array directly from the ability info, so it needs no instance. Unlike
    /// the constructor, it treats an unlock level below 1 as 1. It returns 0 when the info, its
    /// data, the "C" key or the array is missing or empty. Example: level 1 with unlock level 0
    /// reads index 0.
    /// </summary>
    public static int GetCooldownFromData(int level, SpecialAbilityInfo info)
    {
        int[] _levelsCooldownEx = null;
        int cooldown = 0;
        if (info != null && info.Data != null)
        {

            var jsonData = (JsonObject)JsonWrapper.DeserializeObject(info.Data);

            if (jsonData.ContainsKey("C"))
            {
                var v = jsonData["C"] as JsonArray;
                if (v != null)
                {
                    _levelsCooldownEx = v.ConvertAll(Convert.ToInt32).ToArray();

                    if (_levelsCooldownEx != null && _levelsCooldownEx.Length > 0)
                    {
                        int starlevel = (info.AviableFromlevel < 1) ? 1 : info.AviableFromlevel;
                        int i = Mathf.Clamp(level - starlevel, 0, _levelsCooldownEx.Length - 1);
                        cooldown = _levelsCooldownEx[i];
                    }
                }
            }
        }
        return cooldown;
    }

    /// <summary>
    /// A missing or empty array falls back to the current value or full cooldown.
    /// </summary>
    public override DescParamText GetDescParam(int level, bool isLevelUp)
    {
        int i = (_levelsCooldown != null && _levelsCooldown.Length > 0) ? Mathf.Clamp(_abilityLevel, 0, _levelsCooldown.Length - 1) : -1;
        int k = (_levelsValue != null && _levelsValue.Length > 0) ? Mathf.Clamp(_abilityLevel, 0, _levelsValue.Length - 1) : -1;
        // A negative level means the ability is not yet unlocked, so no next-level delta is shown.
        if (_abilityLevel < 0)
            isLevelUp = false;
        string text_param1 = k >= 0 ? _levelsValue[k].ToString() : _ActualValue.ToString();
        string text_cooldown = i >= 0 ? _levelsCooldown[i].ToString() : _fullCooldown.ToString();

        // Each delta compares the next level's entry with the current one and is appended only
        // when a next entry exists and the two differ. Example: V [10,15] at index 0 gives "10"
        // followed by a coloured "+5".
        if (isLevelUp)
        {
            if (i >= 0 && _levelsCooldown.Length > (_abilityLevel + 1))
            {
                int diff = (_levelsCooldown[(_abilityLevel + 1)] - _levelsCooldown[_abilityLevel]);
                if (diff > 0) text_cooldown = string.Format("{0} <color=#bada55>+{1}</color>", text_cooldown, diff);
                if (diff < 0) text_cooldown = string.Format("{0} <color=#bada55>-{1}</color>", text_cooldown, Mathf.Abs(diff));
            }
            if (k >= 0 && _levelsValue.Length > (_abilityLevel + 1))
            {
                int diff = (_levelsValue[(_abilityLevel + 1)] - _levelsValue[_abilityLevel]);
                if (diff > 0) text_param1 = string.Format("{0} <color=#bada55>+{1}</color>", text_param1, diff);
                if (diff < 0) text_param1 = string.Format("{0} <color=#bada55>-{1}</color>", text_param1, Mathf.Abs(diff));
            }
        }
        // The value goes in the first slot and the cooldown in the fifth; the other three slots
        // are empty.
        return new DescParamText(text_param1, string.Empty, string.Empty, string.Empty, text_cooldown);
    }
}
