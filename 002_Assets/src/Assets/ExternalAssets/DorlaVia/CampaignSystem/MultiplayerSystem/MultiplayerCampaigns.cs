using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.Core.View.Screen;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Objects.LevelObjects;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Server.Playfab;
using Assets.Scripts.Utils.Firebase;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Data.ConditionalReward;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem
{
    [System.Serializable]
    /// <summary>
    /// Base Season Campaign Manager. Use to derive specific Campaigns.
    /// Allows external tools to create custom campaigns similar to Season Campaigns,
    /// changing desired methods and defining their data types<br/>
    /// Call the <see cref="ACampaignsManager.Initialize"/> from your MonoBehaviour
    /// for the Seasons and matches to be added
    /// </summary>
    public class BaseMultiplayerLeaguesManager : ACampaignsManager
    {
        #region MultiplayerLeaguesManager
        /// <summary>
        /// Returns the correct Multiplayer band of the campaing by seasonID
        /// </summary>
        /// <param name="seasonID">ID of the Season</param>
        /// <returns>If seasonId is invalid, return null,<br/>
        /// else return the multiplayer band</returns>
        public MultiplayerLeague GetMultiplayerLeague(string seasonID)
        {
            // A null season comes back as null. A season of another type throws on the cast.
            return (MultiplayerLeague)GetSeason(seasonID);
        }
        /// <summary>
        /// Returns the correct <see cref="MultiplayerArena"/> of the campaing by seasonID<br/>
        /// and matchID
        /// </summary>
        /// <param name="seasonID">ID of the Season</param>
        /// <param name="matchID">ID of the Match</param>
        /// <returns>If seasonId or matchID are invalid or not found, return null,<br/>
        /// else return the multiplaer Level</returns>
        public MultiplayerArena GetMultiplayerLeagueArena(string seasonID, string matchID)
        {
            // A null match comes back as null. A match of another type throws on the cast.
            return (MultiplayerArena)GetSeasonMatch(seasonID, matchID);
        }
        /// <summary>
        /// Starts the saved match as the current match.
        /// </summary>
        public bool StartCurrentMatch()
        {
            string seasonID;
            string matchID;
            if (GetCurrentMatch(out seasonID, out matchID))
            {
                if (!string.IsNullOrEmpty(seasonID) && !string.IsNullOrEmpty(matchID))
                {
                    // A locked match never starts, even when it is the saved current match.
                    if (GetSeason(seasonID).GetSeasonMatch(matchID).IsLocked)
                        return false;
                    else
                        return StartMatch(seasonID, matchID);
                }
            }
            return false;
        }

        /// <summary>
        /// Starts the saved match as the current match.
        /// </summary>
        public bool StartTournamentMatch()
        {
            string seasonID;
            string matchID;
            if (GetCurrentMatch(out seasonID, out matchID))
            {
                if (!string.IsNullOrEmpty(seasonID) && !string.IsNullOrEmpty(matchID))
                {
                    // Same lock rule as StartCurrentMatch, but the match starts in tournament
                    // mode.
                    if (GetSeason(seasonID).GetSeasonMatch(matchID).IsLocked)
                        return false;
                    else
                        return StartTournamentMatch(seasonID, matchID);
                }
            }
            return false;
        }
        /// <summary>
        /// Get settings for the desired level.
        /// </summary>
        /// <param name="seasonID">Season ID.</param>
        /// <param name="matchID">Match ID.</param>
        /// <returns></returns>
        public virtual ICampaignLevelSettings GetMultiplayerLevelSettings(string seasonID, string matchID)
        {
            // The base returns null, so every start fails unless a subclass overrides this.
            return null;
        }

        /// <summary>
        /// Starts the saved current match with its multiplayer level settings.
        /// </summary>
        public bool StartMatch()
        {
            string seasonID;
            string matchID;
            // Unlike StartCurrentMatch, the result is ignored. Unresolved IDs end in null settings
            // and the false return below.
            GetCurrentMatch(out seasonID, out matchID);
            MultiplayerLevelSettings mLvlSettings = (MultiplayerLevelSettings)GetMultiplayerLevelSettings(seasonID, matchID);
            if (mLvlSettings == null)
            {
                // Both branches return false. This check only gives the empty-opponent case its
                // own log message.
                if (MultiplayerData.CurrentOpponent != null && MultiplayerData.CurrentOpponent.Cards.Count < 1)
                {
                    Debug.LogError("Loaded opponent with no cards!");
                    return false;
                }
                Debug.LogErrorFormat("Match '{0}' in season '{1}' could not be loaded.", matchID, seasonID);
                return false;
            }
            StartMatch(mLvlSettings);
            return true;
        }
        #endregion
        #region ACampaignManager
        /// <summary>
        /// Common method that starts a match. Match can be a dummy match <see cref="SeasonMatch.IsDummy"/>
        /// </summary>
        /// <param name="seasonID">ID of the Season of the match to be set as current</param>
        /// <param name="matchID">ID of the Match of the match to be set as current</param>
        /// <returns>
        /// False if any ID is invalid,<br/>
        /// True if ok and match has been changed
        /// </returns>
        public override bool StartMatch(string seasonID, string matchID)
        {
            var lvlSettings = GetMultiplayerLevelSettings(seasonID, matchID);
            if (lvlSettings == null)
            {
                Debug.LogWarningFormat("Unable to get Level settings for {0} {1}", seasonID, matchID);
                return false;
            }

            return StartMatch(lvlSettings);
        }

        /// <summary>
        /// Common method that starts a match. Match can be a dummy match <see cref="SeasonMatch.IsDummy"/>
        /// </summary>
        /// <param name="seasonID">ID of the Season of the match to be set as current</param>
        /// <param name="matchID">ID of the Match of the match to be set as current</param>
        /// <returns>
        /// False if any ID is invalid,<br/>
        /// True if ok and match has been changed
        /// </returns>
        public bool StartTournamentMatch(string seasonID, string matchID)
        {
            var lvlSettings = GetMultiplayerLevelSettings(seasonID, matchID);
            if (lvlSettings == null)
            {
                Debug.LogWarningFormat("Unable to get Level settings for {0} {1}", seasonID, matchID);
                return false;
            }
            var mpLvlSettings = lvlSettings as MultiplayerLevelSettings;
            // The tournament flag is set on the fresh settings object before it reaches StartMatch
            // and the level screen.
            mpLvlSettings.IsTournament = true;
            return StartMatch(mpLvlSettings);
        }

        /// <summary>
        /// Starts the specified match,changing all necessary data, 
        /// considering that the match is specified in a NON-CAMPAIGN game mode.
        /// In this case only the quick match level, and the adventure levelID and quest level,
        /// since they are the only available not campaign level.
        /// </summary>
        /// <param name="lvlSettings">Match level settings.</param>
        public bool StartMatch(ICampaignLevelSettings lvlSettings)
        {
            // A null setting returns false before any saved data changes.
            if (lvlSettings == null)
                return false;

            CampaignGlobalSO globalData = GlobalData.CampaignGlobalData;

            // The last league match is saved before the level screen opens, so it is stored even
            // if the match is never finished.
            globalData.LastCampID = lvlSettings.SeasonID;
            globalData.LastCampMatchID = lvlSettings.MatchID;
            GlobalData.CampaignGlobalDS.Save();

            // The player team has four slots, 0 to 3. Empty slots hold CardID.NONE and are
            // skipped, so one analytics event is sent per card actually used.
            for (int i = 0; i < 4; i++)
            {
                CardID cardID = globalData.GetPlayerTeamCardID(i);
                if (cardID == CardID.NONE)
                    continue;

                FirebaseManager.LogPlayerUsedCards(CardIDUtils.ToStringID(cardID));
            }

            // Listeners run before the level screen receives the settings.
            OnMatchStarted.Dispatch();
            ScreenMgr.ChangeScreen(ScreenIDs.LEVEL_SCREEN, lvlSettings);
            return true;
        }
        #endregion


        public Season.ASeason GetUserLastUnlockedLeague(int crowns)
        {
            int leagueIndex = GetLeagueIndexByCrowns(crowns);

            // Expects at least one season, since the index comes straight from
            // GetLeagueIndexByCrowns.
            return Seasons[leagueIndex];
        }

        public int GetLeagueIndexByCrowns(int crowns)
        {
            // Leagues must be stored in ascending order of their first match's CrownsToUnlock,
            // since the scan stops at the first threshold above the given crowns.
            for (int i = 0; i < Seasons.Count; i++)
            {
                MultiplayerLeague league = (MultiplayerLeague)Seasons[i];
                if (league.GetFirstMatch().CrownsRequirement.CrownsToUnlock > crowns)
                {
                    // The result is the last league whose first-match requirement is at most the
                    // crowns held. With thresholds 0, 100 and 300 and 150 crowns, the check fails
                    // at index 2 and returns 1. Crowns below every threshold give max(-1, 0) = 0.
                    return UnityEngine.Mathf.Max(i - 1, 0);
                }
            }

            // No threshold exceeds the crowns, so the player belongs to the top league. With no
            // seasons this yields -1.
            return Seasons.Count - 1;
        }
    }

    [System.Serializable]
    public class MultiplayerArena : ASeasonMatch
    {
        public PowerUpPreset PowerUpPreset;
        /// <summary>
        /// The inspector limits the opponent scale to between 1 and 4.
        /// </summary>
        [UnityEngine.Range(1, 4)]
        public float OpponentScale = 1;
        public int MaxPowerUps = 2;
        public int OpponentShields = 5;
        public List<LevelObjectID> LevelObjects = new List<LevelObjectID>();
    }

    [System.Serializable]
    public class MultiplayerLeague : ASeason
    {
        /// <summary>
        /// Not serialized with the league. It is rebuilt in Initialize.
        /// </summary>
        [System.NonSerialized]
        MultiplayerLeagueSO _seasonSO;

        protected override ISeasonSO SeasonSO { get { return _seasonSO; } }

        public override void Initialize(List<ASeasonMatch> matches)
        {
            // A fresh data object is built on each Initialize, filled with defaults and keyed by
            // this league's UniqueID.
            _seasonSO = new MultiplayerLeagueSO();
            _seasonSO.WriteDefaults();
            _seasonSO.ID = UniqueID.Value;

            // Subscribed before base.Initialize, so any change the base raises during setup is
            // already forwarded.
            _seasonSO.OnChangeEvent += OnCampaignSOChange;

            base.Initialize(matches);
        }

        [UnityEngine.SerializeField]
        protected List<MultiplayerArena> Matches = new List<MultiplayerArena>();

        public UnityEngine.Sprite LeagueImage;
        public UnityEngine.Sprite LeagueIcon;
        [UnityEngine.Tooltip("Applied to glow and particle effects on the main screen")]
        public UnityEngine.Color LeagueColor;
        public LevelGraphicPreset GraphicPreset;
        public PowerUpPreset DefaultPowerUpPreset;
        public int MaxPeriodCoins = 100;

        [UnityEngine.Header("Rewards")]
        public MultiReward MatchReward;
        public MultiReward RepeatReward;
        public RandomChestDefinition RandomChestDefinition;

        #region MultiplayerLeague
        public MultiplayerArena GetMultiplayerLeagueArena(string matchID)
        {
            return (MultiplayerArena)GetSeasonMatch(matchID);
        }
        #endregion

        #region ASeason

        void OnCampaignSOChange(CampaignSOChangeType changeType)
        {
            var campaignChangeType = changeType.ToCampaignType();
            DispatchChangeSignal(campaignChangeType);
            DispatchGlobalChangeSignal(campaignChangeType.ToCampaignGlobalType());
        }

        void OnCampaignRewardsChange(Reward.SeasonReward reward, CampaignRewardChangeType changeType)
        {
            DispatchGlobalChangeSignal(changeType.ToCampaignGlobalType());
        }
        #endregion

        void Awake()
        {
            // The serialized arenas are passed as their base match type.
            Initialize(Matches.ConvertAll<ASeasonMatch>(x => x));
        }
    }

    [System.Serializable]
    public class MultiplayerLeaguesManager : BaseMultiplayerLeaguesManager
    {
        #region MultiplayerLeaguesManager
        private static MultiplayerLeaguesManager _instance;
        public override ICampaignLevelSettings GetMultiplayerLevelSettings(string seasonID, string matchID)
        {
            MultiplayerLeague multi = GetMultiplayerLeague(seasonID);
            if (multi == null)
                return null;
            MultiplayerArena mArena = multi.GetMultiplayerLeagueArena(matchID);
            if (mArena == null)
                return null;

            // The opponent is switched before anything else is read. CurrentOpponent below refers
            // to the one selected here, so each call to this method can produce a different
            // opponent.
            MultiplayerData.UseNextOpponent();
            if (MultiplayerData.CurrentOpponent == null)
            {
                Debug.LogError("Multiplayer.CurrentOpponent == null");
                return null;
            }
            MultiplayerLevelSettings mLvlSettings = new MultiplayerLevelSettings();

            // Runs before either team is read, so both card setups come from the adjusted teams.
            MultiplayerData.EqualTeams();

            mLvlSettings.PlayerTeam = MultiplayerData.GetPlayerCardSetupsForMatch();
            mLvlSettings.OpponentTeam = MultiplayerData.GetOpponentCardSetupsForMatch();

            // A match cannot be built against an opponent with no cards. Returning null sends the
            // start methods down their false path.
            if (mLvlSettings.OpponentTeam == null || mLvlSettings.OpponentTeam.Length < 1)
            {
                Debug.LogError("Loaded opponent with no cards!");
                return null;
            }

            // The player is on input channel 1 and the opponent is driven by the AI.
            mLvlSettings.PlayerControlType = PlayerControlType.Channel1;
            mLvlSettings.OpponentControlType = PlayerControlType.AI;

            float normalizedCrowns = (float)PlayfabManager.Instance.Crowns / MultiplayerData.AICrownThreshold;
            float diff = UnityEngine.Mathf.Lerp(MultiplayerData.AIBaseDiff, MultiplayerData.AIMax, normalizedCrowns);

            int days = UnityEngine.Mathf.Min(GlobalData.StatsData.TimerMatchesPlayed, Assets.Scripts.Objects.Player.AIPreset.MatchThreshold);
            float boost = days * Assets.Scripts.Objects.Player.AIPreset.AIBoostIncrement / 100f;

            mLvlSettings.SeasonID = seasonID;
            mLvlSettings.MatchID = matchID;
            return mLvlSettings;
        }

        /// <summary>
        /// Get settings for the tutorial level.
        /// </summary>
        /// <returns></returns>
        public MultiplayerLevelSettings GetTutorialLevelSettings()
        {

            MultiplayerData.UseNextOpponent();
            MultiplayerLevelSettings mLvlSettings = new MultiplayerLevelSettings();

            mLvlSettings.PlayerTeam = MultiplayerData.GetPlayerCardSetupsForMatch();
            mLvlSettings.OpponentTeam = MultiplayerData.GetOpponentCardSetupsForMatch();

            if (mLvlSettings.OpponentTeam == null || mLvlSettings.OpponentTeam.Length < 1)
            {
                Debug.LogError("Loaded opponent with no cards!");
                return null;
            }

            mLvlSettings.PlayerControlType = PlayerControlType.Channel1;
            mLvlSettings.OpponentControlType = PlayerControlType.AI;
            // Unlike league settings, no season or match IDs are set and the teams are not
            // equalised.
            mLvlSettings.IsTutorial = true;

            return mLvlSettings;
        }
        void SendPlayerStats(string unlockedCampaignID)
        {
        }

        protected override void OnCampaignGlobalChange(Season.ASeason season, CampaignGlobalChangeType changeType)
        {
            base.OnCampaignGlobalChange(season, changeType);
        }
        #endregion

        public void OnDestroy()
        {
            // The flag is static and is never cleared in this class, so after any destroy Instance
            // returns null for the rest of the run.
            _applicationIsQuitting = true;
        }

        #region Singleton
        private static readonly object _lock = new object();
        private static bool _applicationIsQuitting = false;

        protected MultiplayerLeaguesManager() { } // guarantee this will be the only instance

        protected virtual void Awake()
        {
            // Reading Instance here finds this component, renames it and keeps it across scene
            // loads.
            _instance = Instance;
        }

        public static MultiplayerLeaguesManager Instance
        {
            get
            {
                // Stops a new singleton object being created while the application shuts down.
                if (_applicationIsQuitting)
                {
                    Debug.LogWarningFormat("[Singleton] Instance '{0}' already destroyed on application quit." +
                        " Won't create again - returning null.", typeof(MultiplayerLeaguesManager).Name);
                    return null;
                }

                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = (MultiplayerLeaguesManager)FindObjectOfType(typeof(MultiplayerLeaguesManager));

                        // When several managers exist, the first one found is returned without
                        // being renamed or kept across scene loads.
                        if (FindObjectsOfType(typeof(MultiplayerLeaguesManager)).Length > 1)
                        {
                            Debug.LogError("[Singleton] Something went really wrong" +
                                " - there should never be more than 1 singleton!" +
                                " Reopenning the scene might fix it.");
                            return _instance;
                        }

                        // With none in the scene, a new object is created to hold the manager and
                        // kept across scene loads.
                        if (_instance == null)
                        {
                            UnityEngine.GameObject singleton = new UnityEngine.GameObject();
                            singleton.name = "(singleton) " + typeof(MultiplayerLeaguesManager).Name;
                            _instance = singleton.AddComponent<MultiplayerLeaguesManager>();

                            UnityEngine.Object.DontDestroyOnLoad(_instance.gameObject);
                        }
                        else
                        {
                            // The prefix is added only once, so repeated lookups do not stack it.
                            if (!_instance.gameObject.name.Contains("(singleton)"))
                                _instance.gameObject.name = "(singleton) " + _instance.gameObject.name;
                            UnityEngine.Object.DontDestroyOnLoad(_instance.gameObject);
                        }
                    }

                    return _instance;
                }
            }
        }
        #endregion
    }
}
