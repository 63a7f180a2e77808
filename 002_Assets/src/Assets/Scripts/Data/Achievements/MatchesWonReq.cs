/*
 * A requirement asset whose integer source value is the global stats count of multiplayer matches
 * won; the base class checks that value against the activation rule.
 */
using DorlaVia.Unlockables;
using DorlaVia.Unlockables.Requirements;
using UnityEngine;

namespace Assets.Scripts.Data.Achievements
{
    /// <summary>
    /// Lets designers create instances of this requirement from the asset menu.
    /// </summary>
    [CreateAssetMenu(fileName = "MatchesWonReq", 
        menuName = "DorlaVia/Requirements/Matches Won")]
    public class MatchesWonReq : AIntRequirement
    {
        //===============================================================
        public MatchesWonReq(NumberActivationRule activationRule, int activationVal = 0, int startVal = 0) : base(activationRule, activationVal, startVal)
        {
        }

        //===============================================================
        public override int SourceValue { get { return GlobalData.StatsData.MatchesWonMultiplayer; } }
    }
}
