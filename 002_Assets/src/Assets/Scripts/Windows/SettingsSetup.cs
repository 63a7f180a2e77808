namespace Assets.Scripts.Windows
{
    /// <summary>
    /// What the in-match settings window is opened with: whether the match is a tutorial, and
    /// whether the window was opened by the back key rather than the options button.
    /// </summary>
    public class SettingsSetup
    {
        public bool IsTutorial;
        public bool FromBackKey;

        public SettingsSetup(bool isTutorial, bool fromBackKey = false)
        {
            IsTutorial = isTutorial;
            FromBackKey = fromBackKey;
        }
    }
}
