/*
 * Holds five text values for an ability description: four numbered parameters and a cooldown.
 */
namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public struct DescParamText
    {
        public string Param1;
        public string Param2;
        public string Param3;
        public string Param4;
        public string Cooldown;

        /// <summary>
        /// Assigns in argument order; a default instance leaves all five fields null.
        /// </summary>
        public DescParamText(string param1, string param2, string param3, string param4, string cooldown)
        {
            Param1 = param1;
            Param2 = param2;
            Param3 = param3;
            Param4 = param4;
            Cooldown = cooldown;
        }
    }
}
