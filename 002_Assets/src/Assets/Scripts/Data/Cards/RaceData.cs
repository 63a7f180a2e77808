/*
 * A serializable bundle that pairs a player class tag with its clan background sprite and prefab,
 * its race badge and a localization term selector.
 */
using System;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.I2Utils;
using UnityEngine;

namespace Assets.Scripts.Data.Cards
{
    [Serializable]
    public class RaceData
    {
        public PlayerClassTag Race;
        public Sprite ClanBackground;
        public GameObject ClanBackgroundPrefab;
        public Sprite RaceBadge;
        public I2TermSelector Localization;
    }
}
