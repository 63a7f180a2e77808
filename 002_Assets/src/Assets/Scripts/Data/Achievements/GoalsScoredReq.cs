/*
 * A requirement asset whose integer source value is the global stats count of scored goals; the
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
    [CreateAssetMenu(menuName ="DorlaVia/Requirements/Goals Scored", 
        fileName = "GoalsScoredReq")]
    public class GoalsScoredReq : AIntRequirement
    {
        //===============================================================
        public GoalsScoredReq(NumberActivationRule activationRule, int activationVal = 0, int startVal = 0) : base(activationRule, activationVal, startVal)
        {
        }

        //===============================================================
        public override int SourceValue { get { return GlobalData.StatsData.ScoredGoals; } }
    }
}
