/*
 * A Unity asset, made from the editor's Create menu, that configures a reward pack. It holds the
 * pack's type, the screen to return to after purchase, count, hour and percent settings, two
 * groups of offer conditions, and the rewards it grants.
 */
using Assets.Scripts.Core.View.Screen;
using UnityEngine;
using Assets.Scripts.Data.Offers;

namespace Assets.Scripts.Core.Dough.Rewarding
{
    [CreateAssetMenu(fileName = "RewardPack", menuName = "DorlaVia/Currency/Reward Pack")]
    public class RewardPack : ScriptableObject
    {
        public enum RewardPackType
        {
            StarterPack,
            SpecialOffer
        }

        //Identificator
        public string ID;

        /// <summary>
        /// New assets default to SpecialOffer unless changed in the inspector.
        /// </summary>
        public RewardPackType Type = RewardPackType.SpecialOffer;

        public ScreenID AfterPurchaseReturn = ScreenID.Undefined;

        [Space(5)]
        public int ShowAfterMatchesPlayed;

        public int HourDuration;
        public int PercentDiscount;

        [Space(5)]
        public OfferCondition[] LevelConditions;
        public OfferCondition[] OtherConditions;

        public Reward[] Rewards;
    }
}
