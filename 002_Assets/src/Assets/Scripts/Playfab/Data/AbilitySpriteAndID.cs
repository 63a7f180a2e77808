/*
 * Serializable entry pairing a special ability action with its sprite. The field's type is written
 * fully qualified, but it is the same enum the using brings in.
 */
using System;
using Assets.Scripts.Objects.SpecialAbility;
using Assets.Scripts.Objects.SpecialAbility.Actions;
using UnityEngine;
namespace Assets.Scripts.Playfab.Data
{
  [Serializable]
  public struct AbilitySpriteAndID
  {
    public Assets.Scripts.Objects.SpecialAbility.SpecialAbilityAction AbilityID;
    public Sprite Image;
  }
}
