/*
 * Serializable entry mapping a stat kind to its icon sprite, its background sprite and an I2 term
 * selector for the race bonus.
 */
using Assets.Scripts.Graphic.LeveledCards;
using DorlaVia.I2Utils;
using System;
using UnityEngine;
namespace Assets.Scripts.Playfab.Data
{
  [Serializable]
  public struct StatsSpriteAndID
  {
    public StatsType StatID;
    public Sprite Image;
    public Sprite Background;
    public global::DorlaVia.I2Utils.I2TermSelector RaceBonusTerm;
  }
}
