/*
 * Offer condition that fails on the platforms listed in BannedPlatforms and passes everywhere
 * else, including when the list is null or empty.
 */
using UnityEngine;

namespace Assets.Scripts.Data.Offers
{
    [CreateAssetMenu(fileName = "OC_NotShowOnPlatform", menuName = "DorlaVia/OfferConditions/Not Show On Platform")]
    public class NotShowOnPlatform : OfferCondition
    {
        public RuntimePlatform[] BannedPlatforms;

        /// <summary>
        /// Returns false as soon as the running platform matches an entry.
        /// </summary>
        public override bool CheckCondition()
        {
            if(BannedPlatforms != null)
            {
                for (int i = 0; i < BannedPlatforms.Length; i++)
                {
                    if(BannedPlatforms[i] == Application.platform)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
