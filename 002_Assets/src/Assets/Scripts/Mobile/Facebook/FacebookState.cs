/*
 * Facebook integration states, from Uninitialized (0) to LoggedIn (4).
 */
namespace Assets.Scripts.Mobile.Facebook
{
    public enum FacebookState
    {
        Uninitialized,
        Initializing,
        Initialized,
        LoggingIn,
        LoggedIn
    }
}
