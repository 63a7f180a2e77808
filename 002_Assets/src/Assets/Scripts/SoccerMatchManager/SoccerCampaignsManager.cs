/*
 * Builds the match settings for a soccer campaign and keeps the selected difficulty, exposed as a
 * Unity singleton that is found or created on first access. GetCampaignLevelSettings looks up the
 * season and match, takes the player's team from GetPlayerCardSetupsForMatch, expands the match's
 * opponent groups into cards, scales them toward the player's quality times the difficulty
 * multiplier, and then shuffles them. The player's quality is measured once per season and
 * difficulty, then stored on the season and sent through PlayfabManager. Changing
 * CurrentDifficulty saves the campaign global data and then notifies listeners through
 * OnSelectedDifficultyChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.Scripts.Data.Campaign;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Data.ConditionalReward;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.LevelScreen;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using strange.extensions.signal.impl;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.SoccerMatchManager
{
    [Serializable]
    public class SoccerCampaignsManager : BaseSoccerCampaignsManager 
    {
        /// <summary>
        /// Star totals needed for each reward tier, indexed by reward; SetRewardStarReqs can
        /// replace them at run time.
        /// </summary>
        [SerializeField] private int[] _rewardStarReqs = { 5, 10, 15 };

        private static SoccerCampaignsManager _instance;
        /// <summary>
        /// Set in OnDestroy; once true, Instance logs a warning and returns null instead of finding
        /// or creating a manager.
        /// </summary>
        private static bool _applicationIsQuitting = false;

        [SerializeField] private CampaignBackgroundDefinition[] CampaignBackgroundDefinitions;
        /// <summary>
        /// Filled in Awake from CampaignBackgroundDefinitions, one sprite per background ID.
        /// </summary>
        public Dictionary<CampaignBackgroundID, Sprite> CampaignBackgrounds;
        public int[] DifficultyUnlockTotalStars;
        /// <summary>
        /// Multiplier on the player's quality for each difficulty index, read through
        /// GetDifficultyMod.
        /// </summary>
        public float[] DifficultyMod;
        public MultiReward RepeatReward;

        private readonly Signal<int> _onSelectedDifficultyChanged = new Signal<int>();

        protected SoccerCampaignsManager()
        {
        }

        public int CurrentDifficulty
        {
            get { return CampaignGlobalData.CurrentDifficulty; }
            // Nothing happens unless the value changes. The value is stored, HighestDifficultySeen
            // is raised if exceeded, and the data is saved, all before listeners are notified, so
            // they observe the saved state.
            set
            {
                if (value != CampaignGlobalData.CurrentDifficulty)
                {
                    CampaignGlobalData.CurrentDifficulty = value;
                    if (value > CampaignGlobalData.HighestDifficultySeen)
                    {
                        CampaignGlobalData.HighestDifficultySeen = value;
                    }

                    CampaignGlobalData.Save();
                    _onSelectedDifficultyChanged.Dispatch(value);
                }
            }
        }

        public Signal<int> OnSelectedDifficultyChanged
        {
            get
            {
                return _onSelectedDifficultyChanged;
            }
        }


        public override void InitializeLinks()
        {
            // Base links are set up first. Every entry in Seasons must be a SoccerSeason,
            // otherwise the cast throws InvalidCastException.
            base.InitializeLinks();
            for (var i = 0; i < Seasons.Count; i++)
            {
                ((SoccerSeason)Seasons[i]).LinkDifficultyRequirementObjects(this);
            }
        }

        /// <summary>
        /// Returns null when the season or match ID is unknown. Otherwise each call builds a fresh
        /// CampaignLevelSettings, so the scaling and shuffle run again every time.
        /// </summary>
        public override ICampaignLevelSettings GetCampaignLevelSettings(string seasonID, string matchID)
        {
            SoccerSeason season = (SoccerSeason)GetSeason(seasonID);
            if (season == null)
            {
                return null;
            }

            SoccerMatch match = (SoccerMatch)season.GetSeasonMatch(matchID);
            if (match == null)
            {
                return null;
            }

            CampaignLevelSettings _settings = new CampaignLevelSettings();
            _settings.MatchStarsPreset = season.MatchStarsPreset;
            _settings.PlayerTeam = GetPlayerCardSetupsForMatch();
            // Build Opponent Team from opponent cards
            List<CampaignOpponent> opponents = match.OpponentCards.ToList();
            // The total opponent count equals the number of opponent groups, not the sum of their
            // MaxCount values. With groups A (MaxCount 2), B (1) and C (3), the loops below yield
            // A, A, B, and C is never reached.
            int numberOfOpponents = match.OpponentCards.Length;
            List<LevelCardSetup> opponentCards =
                new List<LevelCardSetup>(numberOfOpponents);
            for (int opponentGroupIndex = 0;
                 opponentGroupIndex < opponents.Count && opponentCards.Count < numberOfOpponents;
                 opponentGroupIndex++)
            {
                CampaignOpponent opponent = opponents[opponentGroupIndex];
                for (int i = 0; i < opponent.MaxCount && opponentCards.Count < numberOfOpponents; i++)
                {
                    LevelCardSetup opponentCard = new LevelCardSetup();
                    opponentCard.CardID = opponent.ID;
                    opponentCard.Level = opponent.BaseLevel;

                    opponentCards.Add(opponentCard);
                }
            }

            // A stored quality of zero or less means none has been captured for this difficulty
            // yet. The current team's quality is then measured, sent to PlayfabManager and cached
            // on the season, so later matches at the same difficulty scale against that first
            // value.
            float playerQuality = season.GetStartingQualityAtDifficulty(CurrentDifficulty);
            float expectedEnemyQuality = season.ExpectedQuality;

            if (playerQuality <= 0)
            {
                playerQuality = LeveledCardPresets.Instance.GetPlayerTeamQuality();
                PlayfabManager.Instance.SavePlayerQuality(GetSeasonIndex(season.UniqueID.Value), playerQuality,
                    CurrentDifficulty);

                season.SetStartingQualityAtDifficulty(CurrentDifficulty, playerQuality);
            }

            // Scaling is skipped when the season has no positive expected quality, leaving every
            // opponent at its base level.
            if (expectedEnemyQuality > 0)
            {
                ScaleOpponentDifficulty(opponentCards, GetDifficultyMod(CurrentDifficulty) * playerQuality,
                    expectedEnemyQuality);
            }

            // Shuffle
            for (int i = opponentCards.Count - 1; i > 0; i--)
            {
                // This is a Fisher–Yates shuffle; Random.Range with int arguments excludes its
                // upper bound, so i + 1 lets a card stay in place. Shuffling after scaling mixes
                // the evolution cards, which are appended at the end, into the team order.
                int j = Random.Range(0, i + 1);
                LevelCardSetup tmp = opponentCards[i];
                opponentCards[i] = opponentCards[j];
                opponentCards[j] = tmp;
            }

            _settings.OpponentName = match.OpponentName;
            _settings.OpponentTeam = opponentCards.ToArray();
            _settings.UnlockedStars = match.GetNumberOfUnlockedStarsAtCurrentDifficulty();
            _settings.OpponentControlType = PlayerControlType.AI;
            _settings.PlayerControlType = PlayerControlType.Channel1;
            _settings.EnergyCost = ApplicationDataLoaded.MatchEnergyPriceCmp;
            _settings.LevelNumber = match.LevelNumber;
            _settings.SeasonID = seasonID;
            _settings.MatchID = matchID;
            return _settings;
        }

        /// <summary>
        /// Clamps the index into the array, so out-of-range difficulties use the nearest entry.
        /// With {0.8, 1, 1.2}, difficulty 5 gives 1.2 and -1 gives 0.8; a null or empty array gives
        /// a neutral 1.
        /// </summary>
        public float GetDifficultyMod(int difficulty)
        {
            if (DifficultyMod == null || DifficultyMod.Length < 1)
            {
                return 1;
            }

            return DifficultyMod[Mathf.Clamp(difficulty, 0,
                DifficultyMod.Length - 1)];
        }

        /// <summary>
        /// Raises opponent strength in three passes that share one budget, availableQuality, which
        /// starts at targetQuality minus expectedQuality. The passes add evolution cards, lift
        /// every card to an even per-card level, and then spend what is left one level at a time
        /// across the cards.
        /// </summary>
        private void ScaleOpponentDifficulty(List<LevelCardSetup> opponentCards, float targetQuality,
            float expectedQuality)
        {
            float qualityToBeAdded = targetQuality - expectedQuality;

            float availableQuality = qualityToBeAdded;

            int slotCount =
                CardUpgradeConstants.ActivePlayersSlots(PlayfabManager.Instance.Player.Level);
            // Evolution cards are added only when more than two slots are free; with 7 slots and 5
            // cards, nothing is added.
            if ((slotCount - opponentCards.Count) > 2)
            {
                while (opponentCards.Count < slotCount)
                {
                    bool anyEvolutionAdded = false;
                    // Each round visits the cards from highest rarity down and adds the evolution
                    // of any card whose evolution score fits the remaining budget.
                    // OrderByDescending sorts a snapshot when enumeration starts, so cards added
                    // in a round are not visited until the next round. Rounds stop when the slots
                    // are full or a round adds nothing.
                    foreach (LevelCardSetup c in opponentCards.OrderByDescending(
                        c => LeveledCardPresets.Instance.GetCardDefinition(c.CardID).Rarity))
                    {
                        if (opponentCards.Count >= slotCount)
                        {
                            break;
                        }

                        CardDefinition card = LeveledCardPresets.Instance.GetCardDefinition(c.CardID);
                        if (card.Evolution == CardID.kNone)
                        {
                            continue;
                        }

                        CardDefinition evoCard = LeveledCardPresets.Instance.GetCardDefinition(card.Evolution);
                        float evoScore = LeveledCardPresets.Instance.GetQualityScoreAlt(card.Evolution);
                        if (evoScore <= availableQuality)
                        {
                            anyEvolutionAdded = true;
                            // Evolutions join at level 1; the passes below may raise them.
                            opponentCards.Add(new LevelCardSetup { CardID = card.Evolution, Level = 1 });
                            availableQuality -= evoScore;
                        }
                    }

                    if (!anyEvolutionAdded)
                    {
                        break;
                    }
                }
            }

            // The per-card target is a quarter of the target quality split across the cards; for
            // example, a target of 400 with 5 cards gives 20. Each card climbs while its next
            // level scores below that target, and the score it gains is charged to the budget.
            float expectedPowerPerCard = targetQuality / (4 * opponentCards.Count);
            foreach (LevelCardSetup c in opponentCards)
            {
                int prevLevel = c.Level;
                CardDefinition card = LeveledCardPresets.Instance.GetCardDefinition(c.CardID);
                float prevScore = LeveledCardPresets.Instance.GetQualityScoreAlt(card, c.Level);
                float evenScore = prevScore;
                float score;
                while ((score = LeveledCardPresets.Instance.GetQualityScoreAlt(card, c.Level + 1)) <
                       expectedPowerPerCard)
                {
                    c.Level++;
                    evenScore = score;
                }

                availableQuality -= evenScore - prevScore;
            }

            // scoreJumps[i][0] keeps the absolute score at the card's current level. Each later
            // entry x holds the cost of going from level start + x - 1 to start + x, up to level
            // 25.
            float[][] scoreJumps = new float[opponentCards.Count][];
            List<int> upgradeable = new List<int>();
            for (int i = 0; i < opponentCards.Count; i++)
            {
                LevelCardSetup levelCardSetup = opponentCards[i];
                CardDefinition card = LeveledCardPresets.Instance.GetCardDefinition(levelCardSetup.CardID);
                int startLevel = levelCardSetup.Level;
                int maxLevel = 25;
                scoreJumps[i] = new float[maxLevel - startLevel + 1];
                for (int n = startLevel; n <= maxLevel; n++)
                {
                    scoreJumps[i][n - startLevel] = LeveledCardPresets.Instance.GetQualityScoreAlt(card, n);
                }

                for (int x = scoreJumps[i].Length - 1; x > 0; x--)
                {
                    scoreJumps[i][x] = scoreJumps[i][x] - scoreJumps[i][x - 1];
                }

                upgradeable.Add(i);
            }

            // This is a round-robin upgrade. In round k every remaining card sits at its start
            // level plus k - 1, so scoreJumps[j][k] is exactly its next step. A card whose next
            // step exceeds the budget, or that has reached level 25, drops out for good. Example
            // with a budget of 8 and steps 3, 4, 6: +1 (5 left), +1 (1 left), then 6 > 1 and the
            // card is removed.
            int upgradableIndex = 1;

            while (upgradeable.Count > 0)
            {
                // Iterates over a copy because upgradeable is modified inside the loop, which
                // would invalidate an enumerator over the list itself.
                List<int> a = new List<int>(upgradeable);
                foreach (int jumpIndex in a)
                {
                    if (scoreJumps[jumpIndex].Length <= upgradableIndex ||
                        scoreJumps[jumpIndex][upgradableIndex] > availableQuality)
                    {
                        upgradeable.Remove(jumpIndex);
                    }
                    else
                    {
                        opponentCards[jumpIndex].Level++;
                        availableQuality -= scoreJumps[jumpIndex][upgradableIndex];
                    }
                }

                upgradableIndex++;
            }
        }

        /// <summary>
        /// Builds setups in the order MultiplayerData returns the team. A card with no cached data
        /// keeps the default level, name and ability of a new LevelCardSetup.
        /// </summary>
        public LevelCardSetup[] GetPlayerCardSetupsForMatch()
        {
            List<CardID> cardIDs = MultiplayerData.GetPlayerTeamForMatch();
            LevelCardSetup[] setup = new LevelCardSetup[cardIDs.Count];
            for (int i = 0; i < cardIDs.Count; i++)
            {
                setup[i] = new LevelCardSetup();
                setup[i].CardID = cardIDs[i];
                CardData data = CardData.GetCachedCardData(cardIDs[i]);
                if (data != null)
                {
                    setup[i].Level = data.Level;
                    setup[i].AltName = data.AltName;
                    setup[i].AbilityIndex = data.SelectedAbility;
                }
            }

            return setup;
        }

        public void ResetProgress()
        {
            foreach (SoccerSeason s in Seasons.Cast<SoccerSeason>())
            {
                s.ResetProgress();
            }
        }

        public int GetRewardStarReq(int rewardIndex, int difficulty)
        {
            // Out-of-range reward indices clamp to the first or last requirement; with {5, 10,
            // 15}, index 7 returns 15.
            return _rewardStarReqs[Mathf.Clamp(rewardIndex, 0, _rewardStarReqs.Length - 1)];
        }

        public void SetRewardStarReqs(int [] reqs)
        {
            _rewardStarReqs = reqs;
        }

        protected override void OnCampaignGlobalChange(ASeason season, CampaignGlobalChangeType changeType)
        {
            base.OnCampaignGlobalChange(season, changeType);
        }

        private void SendPlayerStats(string unlockedCampaignID)
        {
        }

        public void OnDestroy()
        {
            // The flag is static, so after this runs every later Instance read returns null and
            // the getter does not recreate the manager during shutdown.
            _applicationIsQuitting = true;
        }

        protected virtual void Awake()
        {
            // Reading Instance here caches this component when no instance is stored yet. The
            // background dictionary uses Add, so two definitions with the same ID throw
            // ArgumentException.
            _instance = Instance;
            CampaignBackgrounds = new Dictionary<CampaignBackgroundID, Sprite>();
            foreach (var definition in CampaignBackgroundDefinitions)
            {
                CampaignBackgrounds.Add(definition.ID, definition.BackgroundSprite);
            }
        }


        private static readonly object _lock = new object();

        public static SoccerCampaignsManager Instance
        {
            get
            {
                if (_applicationIsQuitting)
                {
                    Debug.LogWarningFormat("[Singleton] Instance '{0}' already destroyed on application quit." +
                               " Won't create again - returning null.", typeof(SoccerCampaignsManager).Name);
                    return null;
                }

                // Looks up an existing manager first. If more than one exists, the error is logged
                // and the first one found is kept and returned without being marked
                // DontDestroyOnLoad. If none exists, a new GameObject is created. AddComponent
                // runs Awake right away, which reads Instance again on this thread; C# locks are
                // reentrant, so this does not deadlock.
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = (SoccerCampaignsManager)FindObjectOfType(typeof(SoccerCampaignsManager));
                        if (FindObjectsOfType(typeof(SoccerCampaignsManager)).Length > 1)
                        {
                            Debug.LogError("[Singleton] Something went really wrong" +
                             " - there should never be more than 1 singleton!" +
                             " Reopenning the scene might fix it.", null);
                            return _instance;
                        }

                        if (_instance == null)
                        {
                            GameObject singleton = new GameObject();
                            singleton.name = "(singleton) " + typeof(SoccerCampaignsManager).Name;
                            _instance = singleton.AddComponent<SoccerCampaignsManager>();

                            DontDestroyOnLoad(_instance.gameObject);
                        }
                        else
                        {
                            // The check keeps the name from gaining a second "(singleton) "
                            // prefix.
                            if (!_instance.gameObject.name.Contains("(singleton)"))
                                _instance.gameObject.name = "(singleton) " + _instance.gameObject.name;
                            DontDestroyOnLoad(_instance.gameObject);
                        }
                    }

                    return _instance;
                }
            }
        }
    }
}
