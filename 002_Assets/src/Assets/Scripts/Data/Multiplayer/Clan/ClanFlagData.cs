using UnityEngine;

namespace Assets.Scripts.Data.Multiplayer.Clan
{
    /// <summary>
    /// The parts that a clan badge is built from: the colours (background, pattern and symbol
    /// colours are picked from the same list), the patterns and the symbols. A null pattern or
    /// symbol entry stands for "none".
    /// </summary>
    [CreateAssetMenu(fileName = "ClanFlagData", menuName = "DorlaVia/Clan/Clan Flag Data")]
    public class ClanFlagData : ScriptableObject
    {
        public Color[] Colors;
        public Sprite[] Patterns;
        public Sprite[] Symbols;
    }
}
