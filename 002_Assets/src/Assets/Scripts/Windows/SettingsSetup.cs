namespace Assets.Scripts.Windows
{
    /// <summary>
    /// What the in-match settings window is opened with: whether the match is a tutorial, and
    /// whether the window was opened by the back key rather than the options button. No settings
    /// window reads them, so they are not kept.
    /// </summary>
    public class SettingsSetup
    {
        public SettingsSetup(bool isTutorial, bool fromBackKey = false)
        {
        }
    }
}
