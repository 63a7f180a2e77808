/*
 * An asset, created from the Unity Create menu, that holds ID-paired sprite lists for player
 * avatars, abilities, passive abilities and stats.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Playfab.Data
{
    [CreateAssetMenu(fileName = "Avatars", menuName = "DorlaVia/Presets/Avatars Container")]
    public class Avatars : ScriptableObject
    {
        public List<AvatarsAndID> AvatarsForPlayers;
        public List<AbilitySpriteAndID> AbilitiesSprites;
        public List<AbilitySpriteAndID> PassiveAbilitiesSprites;
        public List<StatsSpriteAndID> StatsSprites;
    }
}
