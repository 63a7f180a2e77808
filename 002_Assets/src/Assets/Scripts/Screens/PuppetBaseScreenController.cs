using DorlaVia.View.Screen;

namespace Assets.Scripts.Screens
{
    /// <summary>
    /// Base of the game's screens. Each screen says whether the navigation bar shows over it.
    /// </summary>
    public class PuppetBaseScreenController : BaseScreenController
    {
        public bool ShowNavigation = true;
    }
}
