using System;

namespace Assets.Scripts.Objects.Chests
{
    /// <summary>
    /// A chest kind with its weight in a random chest pick.
    /// </summary>
    [Serializable]
    public class ChestProbability
    {
        public ChestID ChestID;
        public ChestSecondaryID ChestSecondaryID;
        public float Weight;
    }
}
