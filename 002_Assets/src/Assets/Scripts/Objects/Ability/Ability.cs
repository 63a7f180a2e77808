using UnityEngine;

namespace Assets.Scripts.Objects.Ability
{
    /// <summary>
    /// A player ability of the real-time match, with the sprite of its button.
    /// </summary>
    [CreateAssetMenu(menuName = "DorlaVia/Presets/Ability", fileName = nameof(Ability))]
    public class Ability : ScriptableObject
    {
        public Sprite ButtonSprite;
    }
}
