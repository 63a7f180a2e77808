/*
 * Plain configuration record for one ability.
 */
namespace Assets.Scripts.Objects.SpecialAbility {
    public class SpecialAbilityInfo {
        /// <summary>
        /// Player level minus this gives the ability level that indexes per-level values.
        /// </summary>
        public int AviableFromlevel = 1;
        public SpecialAbilityAction Action;
        public string Data;
        public SpecialAbilityTrigger Trigger;

        public SpecialAbilityInfo() {

        }
    }
}
