/*
 * Holds weighted chest entries and picks one at random. Each entry's Weight goes to
 * MathHelper.RandomWeighted, and the entry at the returned index is chosen.
 */
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Objects.Chests
{
    [System.Serializable]
    public class RandomChestDefinition
    {
        public ChestProbability[] Chests;

        public ChestProbability PickChest()
        {
            // An unset or empty list gives null.
            if (Chests == null || Chests.Length == 0)
            {
                return null;
            }

            int chests = Chests.Length;
            float[] weights = new float[chests];
            for (int i = 0; i < chests; i++)
            {
                weights[i] = Chests[i].Weight;
            }

            int index = MathHelper.RandomWeighted(weights);

            return Chests[index];
        }
    }
}
