/*
 * Offer condition that passes when the count of multiplayer matches played is an exact multiple of
 * LevelMultiply.
 */
using UnityEngine;

namespace Assets.Scripts.Data.Offers
{
    [CreateAssetMenu(fileName = "OC_IsOnLevelMultiply", menuName = "DorlaVia/OfferConditions/Is on the level multiply")]
    public class OC_IsOnLevelMultiply : OfferCondition
    {
        public int LevelMultiply = 5;

        public override bool CheckCondition()
        {
            // With LevelMultiply 5, counts 0, 5 and 10 pass while 7 fails.
            if (GlobalData.StatsData.MatchesPlayedMultiplayer % LevelMultiply == 0)
            {
                return true;
            }

            return false;
        }
    }
}
