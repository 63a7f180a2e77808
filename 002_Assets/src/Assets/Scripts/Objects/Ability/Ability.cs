using UnityEngine;

namespace Assets.Scripts.Objects.Ability
{
    /// <summary>
    /// A player ability of the real-time match: what it is and the sprite of its button.
    /// </summary>
    [CreateAssetMenu(menuName = "DorlaVia/Presets/Ability", fileName = nameof(Ability))]
    public class Ability : ScriptableObject
    {
        public AbilityType Type;
        public Sprite ButtonSprite;
    }
}
