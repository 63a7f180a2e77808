/*
 * ScriptableObject that groups a level's visual settings: WeightedProbabilitySprite or
 * WeightedProbabilityColor arrays for each scenery layer, a fog color and a background prefab.
 */
using Assets.Scripts.Core.Graphic;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen
{
    /// <summary>
    /// Designers can create this asset from the editor's Create menu under this path, with this
    /// default file name.
    /// </summary>
    [CreateAssetMenu(fileName = "LevelGraphicPreset", menuName = "DorlaVia/Presets/Level Graphic Preset")]
    public class LevelGraphicPreset : ScriptableObject
    {
        public WeightedProbabilitySprite[] GrassProbabilitySprites;
        public WeightedProbabilityColor[] GroundProbabilityColors;
        public WeightedProbabilitySprite[] SkyProbabilitySprites;
        public WeightedProbabilityColor[] CloudProbabilityColors;
        public WeightedProbabilitySprite[] LinesProbabilitySprites;
        public WeightedProbabilitySprite[] TribuneProbabilitySprites;
        public Color FogColor;
        public GameObject BackgroundPrefab;
    }
}
