namespace Assets.Scripts.Mobile.PlayfabUtils
{
    /// <summary>
    /// The text form of a login type, as kept in the application data.
    /// </summary>
    public static class PlyfabLoginTypeExtensions
    {
        public static string ToStringID(this PlayfabLoginType loginType)
        {
            return loginType.ToString();
        }
    }
}
