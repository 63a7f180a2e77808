/*
 * Holds window identifier strings as static fields of one class, one field per window. Nearly
 * every value comes from nameof, so it equals its own field name; FacebookMain is the exception,
 * set from a literal that differs from its name. Code needing a window identifier can read a field
 * here rather than retype the text.
 */
namespace DorlaVia.View.Window
{
    /// <summary>
    /// Being static, the class cannot be instantiated. Its fields are neither const nor readonly,
    /// so any code can reassign them at runtime, and they cannot serve as switch case labels or
    /// attribute arguments, which need compile-time constants.
    /// </summary>
    public static class WindowID
    {
        /// <summary>
        /// nameof resolves at compile time, so this holds the text NotImplemented; renaming a field
        /// changes its value too, and any saved or compared copy of the old text stops matching.
        /// </summary>
        public static string NotImplemented = nameof(NotImplemented);
        public static string PreLevelWindow = nameof(PreLevelWindow);
        public static string AfterLevel = nameof(AfterLevel);
        public static string AfterLevelChampionship = nameof(AfterLevelChampionship);
        /// <summary>
        /// AfterLevel, AfterLevelChampionship and AfterLevelCampaign are three separate strings; an
        /// exact comparison against one never matches another.
        /// </summary>
        public static string AfterLevelCampaign = nameof(AfterLevelCampaign);
        public static string ClaimChest = nameof(ClaimChest);
        public static string UpgradeCard = nameof(UpgradeCard);
        public static string GlobalSettings = nameof(GlobalSettings);
        public static string SettingsIngame = nameof(SettingsIngame);
        public static string Confirmation = nameof(Confirmation);
        public static string Controls = nameof(Controls);
        public static string Languages = nameof(Languages);
        public static string Shop = nameof(Shop);
        public static string RateApp = nameof(RateApp);
        public static string SingleOffer = nameof(SingleOffer);
        public static string ChestSpeedup = nameof(ChestSpeedup);
        public static string Credits = nameof(Credits);
        public static string DailyRewards = nameof(DailyRewards);
        public static string SpecialOffer = nameof(SpecialOffer);
        public static string FreeCurrency = nameof(FreeCurrency);
        public static string TutorialMain = nameof(TutorialMain);
        public static string PiggyBank = nameof(PiggyBank);
        public static string Leaderboard = nameof(Leaderboard);
        public static string ChangeName = nameof(ChangeName);
        public static string PlayerUpgraded = nameof(PlayerUpgraded);
        public static string OfferPlayer = nameof(OfferPlayer);
        public static string LeagueRewards = nameof(LeagueRewards);
        public static string NetworkError = nameof(NetworkError);
        public static string PlayerProfile = nameof(PlayerProfile);
        public static string ReviveOffer = nameof(ReviveOffer);
        public static string MatchHistory = nameof(MatchHistory);
        public static string PlayerLevelUp = nameof(PlayerLevelUp);
        public static string BoughtCurrency = nameof(BoughtCurrency);
        public static string TournamentResult = nameof(TournamentResult);
        public static string TournamentRewards = nameof(TournamentRewards);
        public static string UpdateVersion = nameof(UpdateVersion);
        public static string ServerSyncWindow = nameof(ServerSyncWindow);
        public static string PromoCodeOffer = nameof(PromoCodeOffer);
        /// <summary>
        /// A literal, not nameof: the value reads FacebookMainWindow, so it never equals the text
        /// nameof(FacebookMain) gives, and renaming the field leaves the value unchanged.
        /// </summary>
        public static string FacebookMain = "FacebookMainWindow";
        public static string PlayfabChooseLogin = nameof(PlayfabChooseLogin);
        public static string PlayfabLinkFacebook = nameof(PlayfabLinkFacebook);
        public static string ServerOffer = nameof(ServerOffer);
        public static string Leagues = nameof(Leagues);
        public static string DailyQuests = nameof(DailyQuests);
        public static string Evolve = nameof(Evolve);
        public static string NewLeague = nameof(NewLeague);
        public static string SwitchOffer = nameof(SwitchOffer);
        public static string CrossPromo = nameof(CrossPromo);
        public static string OfferPotions = nameof(OfferPotions);
        public static string CreateClan = nameof(CreateClan);
        public static string OtherClan = nameof(OtherClan);
        public static string ClanInfo = nameof(ClanInfo);
        public static string ClanLeaderboard = nameof(ClanLeaderboard);
        public static string ClanMemberRequest = nameof(ClanMemberRequest);
        public static string ClanCardDonations = nameof(ClanCardDonations);
        public static string ClanCardsRequest = nameof(ClanCardsRequest);
        public static string ClanClaimDonatedCards = nameof(ClanClaimDonatedCards);
        public static string LeaderboardCampaign = nameof(LeaderboardCampaign);
        public static string ClanChat = nameof(ClanChat);
        public static string PromotePlayer = nameof(PromotePlayer);
        /// <summary>
        /// Nothing here checks that values are distinct; two fields holding the same text would be
        /// indistinguishable wherever identifiers are compared as strings.
        /// </summary>
        public static string LiveOpsProgress = nameof(LiveOpsProgress);
    }
}
