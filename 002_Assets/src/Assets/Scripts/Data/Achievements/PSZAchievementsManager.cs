/*
 * An achievements manager whose achievements are the array assigned in the inspector, which
 * InitAchievements returns as is.
 */
using DorlaVia.Unlockables.Achievements;

namespace Assets.Scripts.Data.Achievements
{
    public class PSZAchievementsManager : AAchievementsManager
    {
        public Achievement[] GameAchievements;

        //===========================================================================
        protected override Achievement[] InitAchievements()
        {
            return GameAchievements;
        }
    }
}
