/*
 * ScriptableObject holding a list of power-up effects, with a static helper that picks one effect
 * at random, weighted by each effect's ProbabilityWeight.
 */
using System.Collections.Generic;
using Assets.Scripts.Objects.PowerUp;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.SoccerMatchManager
{
    [CreateAssetMenu(fileName = "PowerUpPreset", menuName = "DorlaVia/Presets/PowerUp Preset")]
    public class PowerUpPreset : ScriptableObject
    {
        public List<Effect> Effects;

        public static Effect PickEffect(List<Effect> effects)
        {
            float[] probabilityWeights = new float[effects.Count];
            for (int i = 0; i < effects.Count; i++)
            {
                probabilityWeights[i] = effects[i].ProbabilityWeight;
            }

            // The weights are built in list order, so the returned index maps back to the same
            // effect; a negative index is treated as no pick and yields null.
            int effectIndex = MathHelper.RandomWeighted(probabilityWeights);
            if (effectIndex < 0)
            {
                return null;
            }

            return effects[effectIndex];
        }
    }
}
