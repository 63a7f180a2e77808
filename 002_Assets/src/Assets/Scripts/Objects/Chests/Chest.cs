using Assets.Scripts.Data.ConditionalReward;
using DorlaVia.I2Utils;
using UnityEngine;

namespace Assets.Scripts.Objects.Chests
{
    /// <summary>
    /// One kind of chest: its ID, name, icons and colours, how long it takes to unlock, and the
    /// reward tree rolled when it opens.
    /// </summary>
    [CreateAssetMenu(fileName = "Chest", menuName = "DorlaVia/Currency/Chest")]
    public class Chest : ScriptableObject
    {
        public ChestID ChestID;
        public I2ColoredTermSelector NameTerm;

        public Sprite ChestClosedIcon;
        public Sprite ChestOpenedIcon;
        public Color BackgroundColor = Color.white;
        public Color RibbonColor = Color.white;

        public int UnlockSeconds;
        public ConditionalRewardLevel3 ConditionalReward;

        /// <summary>
        /// The chest's name as saved and reported, e.g. "Silver".
        /// </summary>
        public string ID
        {
            get { return ChestIDUtils.ChestIDToString(ChestID); }
        }
    }
}
