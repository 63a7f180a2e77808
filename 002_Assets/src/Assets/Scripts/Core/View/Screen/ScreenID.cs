/*
 * Identifies app screens; the default value 0 is Menu, while Undefined is 7.
 */
namespace Assets.Scripts.Core.View.Screen
{
    public enum ScreenID
    {
        Menu = 0,
        Level,
        Main,
        Album,
        Stadium,
        Rewards,
        Championship,
        Undefined,
        Campaign,
        Friends
    }
}
