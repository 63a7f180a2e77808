/*
 * Serializable entry mapping an ability effect type to the GameObject and AudioClip used for it.
 */
using Assets.Scripts.Objects.SpecialAbility.Actions;
using System;
namespace Assets.Scripts.Objects.Ability
{
  [Serializable]
  public struct AbilityEffectsPrefabs
  {
    public AbilityEffectsTypes effect;
    public UnityEngine.GameObject objSpawn;
    public UnityEngine.AudioClip effectAudio;
  }
}
