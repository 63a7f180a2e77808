namespace Assets.Scripts.Core.View.Screen
{
    /// <summary>
    /// Names of the game's screens as the screen manager knows them. They are the names of the
    /// ScreenID values, so ScreenID.Main.ToString() equals MAIN_SCREEN.
    /// </summary>
    public static class ScreenIDs
    {
        public const string MAIN_SCREEN = "Main";
        public const string ALBUM_SCREEN = "Album";
        public const string LEVEL_SCREEN = "Level";
        public const string REWARDS_SCREEN = "Rewards";
        public const string CHAMPIONSHIP_SCREEN = "Championship";
        public const string CAMPAIGN_SCREEN = "Campaign";
        public const string FRIENDS_SCREEN = "Friends";
        public const string COMPETITION_CHOOSE_SCREEN = "CompetitionChoose";
    }
}
