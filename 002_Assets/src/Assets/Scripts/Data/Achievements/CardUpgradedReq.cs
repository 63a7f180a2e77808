/*
 * A requirement asset whose integer source value is the global stats count of upgraded cards; the
 * base class checks that value against the activation rule.
 */
using DorlaVia.Unlockables;
using DorlaVia.Unlockables.Requirements;
using UnityEngine;

namespace Assets.Scripts.Data.Achievements
{
    /// <summary>
    /// Lets designers create instances of this requirement from the asset menu.
    /// </summary>
    [CreateAssetMenu(fileName ="CardUpgradedReq",
        menuName ="DorlaVia/Requirements/Card Upgraded")]
    public class CardUpgradedReq : AIntRequirement
    {
        //===============================================================
        public CardUpgradedReq(NumberActivationRule activationRule, int activationVal = 0, int startVal = 0) : base(activationRule, activationVal, startVal)
        {
        }

        //===============================================================
        public override int SourceValue { get { return GlobalData.StatsData.CardUpgraded; } }
    }
}
