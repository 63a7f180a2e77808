/*
 * Compile-time hint thresholds; the briefcase and upgrade hints show only while app starts stay
 * below NumOfAppStartsActive.
 */
namespace Assets.Scripts.Graphic.Hints {
    public class HintConstants : UnityEngine.MonoBehaviour {
        public const int NumOfAppStartsActive = 20;
        public const int Tutorial2StartLevel = 20;
        public const int HigherDiffShowStartLevel = 11;
        public const int AbilityUseStartLeague = 1;

    }

}
