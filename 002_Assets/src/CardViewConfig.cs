/*
 * Asset, created from the editor menu, whose switches say which parts of a card view may appear.
 * It also holds a controller entry that pairs a value with a full name.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "Config", menuName = "Create Card Config", order = 1)]
public class CardViewConfig : ScriptableObject
{
    /// <summary>
    /// Serializable lets Unity store and edit the struct inside the asset.
    /// </summary>
    [Serializable]
    public struct ControllerItem
    {
        public string value;
        public string fullname;
    }


    [Header("Stats")]
    public bool AllowNewState;

    public bool AllowIngameEffects;

    public bool AllowStats;

    public bool AllowStealth;

    public bool AllowAttributes;

    public bool AllowAbility;

    public bool AllowProgressBar;

    public bool AllowLevel;

    public bool AllowShadow;

    public bool AllowActive;

    public bool AllowNew;

    public bool AllowArrow;

    public bool AllowDragging;

    public bool AllowAttackBuff;

    public bool AllowHealthBuff;

    public bool AllowText;

    public ControllerItem Controller;
}
