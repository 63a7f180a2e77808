/*
 * Asset, created from the editor menu, holding switches for which card parts a controller
 * displays.
 */
using System;
using Beebyte.Obfuscator;
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Card Controller Config", order = 1)]
public class CardConfig : ScriptableObject
{
    public Type choice;

    public bool DisplayStats;

    public bool DisplayAttributes;

    public bool DisplayAbility;

    public bool DisplayLevelBar;

    public bool DisplayIngameEffects;
}
