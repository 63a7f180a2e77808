/*
 * Sends gameplay, monetisation, tutorial and social analytics events to Firebase Analytics through
 * static methods. Each method builds a Parameter array or a single name/value pair and calls
 * FirebaseAnalytics.LogEvent with one of the event-name fields. Some methods build the event name
 * or a parameter string at call time from a tier, a count or campaign numbers. Enum values are
 * sent through ToString, so their member names are the logged strings. LogVideoAdWatch is the one
 * method that also changes and saves persistent stats in GlobalData.StatsData before it logs.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Data.ConditionalReward;

namespace Assets.Scripts.Utils.Firebase
{
    using global::Firebase.Analytics;
    using Core.Dough;

    /// <summary>
    /// Event names are public static string fields, read at call time and passed as the first
    /// argument of FirebaseAnalytics.LogEvent.
    /// </summary>
    public static class FirebaseManager
    {
        public static string EventVideoAdWatchName = "video_ad_watched";

        public static string EventPiggyBankOpened = "piggy_bank_opened";
        public static string EventPiggyBankDowngraded = "piggy_bank_downgraded";
        /// <summary>
        /// Used as a prefix: LogPiggyBankFilled appends the tier, so tier "gold" logs
        /// "piggy_bank_filled_gold".
        /// </summary>
        public static string EventPiggyBankFilled = "piggy_bank_filled_";

        /// <summary>
        /// Shared by LogTutorialProgress, LogOnboardingMatchState and LogOnboardingOtherEvent,
        /// which tell their steps apart only by the "part" parameter.
        /// </summary>
        public static string EventTutorialProgress = "tutorial_progress_v2";
        public static string EventTutorialBegin = "tutorial_begin";
        public static string EventTutorialComplete = "tutorial_complete";

        public static string EventPlayerMatchesPlayed = "matches_played";
        /// <summary>
        /// Logged by LogMatchesPlayed when its count is exactly 10, with the same parameters as the
        /// regular matches event.
        /// </summary>
        public static string Event10PlayerMatchesPlayed = "matches_played_10";
        public static string EventMatchEnded = "match_ended";
        public static string EventCampaignMatchEnded = "campaign_match_ended";
        public static string EventRevengeClicked = "revenge_clicked";
        public static string EventUsedCards = "used_cards";
        public static string EventChestOpened = "chest_opened";
        public static string EventCardPurchased = "card_purchased";
        public static string EventTournamentPayment = "tournament_payment";
        public static string EventTournamentMatch = "tournament_match_ended";
        public static string EventPromoCodeReward = "promo_code_inserted";
        public static string EventDailyQuestClicked = "daily_quest_clicked";
        public static string EventDailyRewardClaimed = "daily_reward_claimed";

        public static string EventCrossPromoShown = "cross_promo_shown";
        public static string EventCrossPromoAction = "cross_promo_action";

        public static string EventServerOfferShown = "server_special_offer_shown";
        public static string EventServerOfferBought = "server_special_offer_bought";

        public static string EventPurchaseContext = "purchase_context";

        public static string EventCardLevelUp = "card_level_up";
        public static string EventUpgradeCard = "upgrade_card";
        public static string EventEvolveCard = "evolve_card";

        public static string EventClanCreated = "clan_created";
        public static string EventClanCardDonated = "clan_card_donate";
        public static string EventClanCardRequested = "clan_card_requested";
        
        public static string EventFirstPurchaseDays = "first_purchase_days";
        public static string EventFirstPurchaseMatchesWon = "first_purchase_matches_won";

        public static string EventNotificationClicked = "notification_clicked";

        /// <summary>
        /// Milestone events sent by LogVideoAdWatch and LogVideoAdWatchServerSide only when the
        /// count equals exactly 10, 50 or 100.
        /// </summary>
        public static string Event10RewardedVideosWatched = "rewardedVideoWatched_x10";
        public static string Event50RewardedVideosWatched = "rewardedVideoWatched_x50";
        public static string Event100RewardedVideosWatched = "rewardedVideoWatched_x100";

        public static string EventSharedCardDetail = "shared_card_detail";
        public static string EventSharedCustomCardDetail = "shared_card_detail_custom";
        public static string EventSharedDeck = "shared_deck";

        /// <summary>
        /// LogTutorialProgress sends the member name through ToString as the "part" value, so
        /// renaming a member changes the logged string.
        /// </summary>
        public enum TutorialPart
        {
            _0_01_Match1Started,
            _0_02_TutPressedNextTurn,
            _0_03_TutAbility,
            _0_04_TutInitiative,
            _0_05_Match1Won,
            _0_06_Match1Continue,

            _1_01_TutChestShow,
            _1_02_TutChestWaitOrSpeedUp,
            _1_03_TutChestClaimed,
            _1_04_TutAlbumShow,
            _1_05_TutAlbumSelectThisPlayer,
            _1_06_TutAlbumClickUpgrade,
            _1_07_TutAlbumCloseUpgradeWindow,
            _1_07b_TutAlbumCloseAlbum,
            _1_08_TutStartMatch2,

            _2_01_Match2Started,
            _2_02_Match2Won,
            _2_03_Match2AfterLevelContinue,

            _3_01_Match3Started,
            _3_02_Match3Won,
            _3_03_Match3AfterLevelContinue,

            _4_01_Match4Started,
            _4_02_Match4Won,
            _4_03_Match4AfterLevelContinue,

            _5_01_Match5Started,
            _5_02_Match5Won,
            _5_03_Match5AfterLevelContinue,

            _mistake_1_01_Match1Lost,
            _mistake_2_01_Match2Lost,
            _mistake_3_01_Match3Lost,
            _mistake_4_01_Match4Lost,
            _mistake_5_01_Match5Lost,

            NameDialogOpened,
            SubmittedName,
            NameValid,
            NameAvailable,
            NameDialogSkipped,

            Skip,

            TutCrashedAlbum,
            TutCrashedChest,
        }

        /// <summary>
        /// The context of the rewarded video ad watched.
        /// </summary>
        public enum VideoAdWatchContext
        {
            /// <summary>
            /// Sent through ToString as the "context" parameter of the video ad event, so the
            /// member names are the logged values.
            /// </summary>
            FreeOfferDouble,
            ChestWoodenGift,
            ChestSilverGift,
            ChestGoldGift,
            ChestDiamondGift,
            QuestMoneyDouble,
            ChestSpeedUp,
            AfterLevelReward,
            ReviveOffer,
            FreeCoinsDouble,
            FreeCommonCard,
            FreeRareCard,
            PiggyFeed,
            DailyRewardDouble,
            SwapOffer,
            FoodOffer,
            RewardedChestGift,
            ChestRewardDouble,
            FreeRareCard_Instant,
            ChestInstantSpeedUp,
            AfterLevelComplete,
            AfterLevelFail
        }

        /// <summary>
        /// The context of virtual currency spending
        /// </summary>
        public enum CurrencySpendContext
        {
            /// <summary>
            /// LogVirtualCurrencySpend sends the chosen member's name as the "context" parameter.
            /// </summary>
            ShopVC, ShopChest, ShopCard, ChestSpeedup, PlayerUpgrade, ReviveOffer, SwapOffer, FoodOffer, PotionOffer
        }

        /// <summary>
        /// The class of the puppet screen
        /// </summary>
        public enum PuppetScreenClass
        {
            /// <summary>
            /// The member name becomes the screen class string passed to SetCurrentScreen.
            /// </summary>
            Gameplay, Menu
        }

        /// <summary>
        /// Sends the notification ID under a custom "id" parameter.
        /// </summary>
        public static void LogNotificationClicked(string notificationID)
        {
            Parameter[] parameters = new Parameter[]
            {
                new Parameter("id", notificationID), 
            };
            FirebaseAnalytics.LogEvent(EventNotificationClicked, parameters);
        }

        /// <summary>
        /// Sets the current screen instead of logging a custom event; the class goes out as
        /// "Gameplay" or "Menu".
        /// </summary>
        public static void LogNewScreen(string screenName, PuppetScreenClass screenClass)
        {
            FirebaseAnalytics.SetCurrentScreen(screenName, screenClass.ToString());
        }

        /// <summary>
        /// Uses Firebase's built-in level-up event with the fixed character value "playerlevel".
        /// LogCardUpgrade fills the same two parameter keys but on the custom card_level_up event.
        /// </summary>
        public static void LogPlayerLevelUp(string Level)
        {
            Parameter[] parameters = new Parameter[]
            {
                new Parameter(FirebaseAnalytics.ParameterLevel, Level),
                new Parameter(FirebaseAnalytics.ParameterCharacter, "playerlevel")
            };
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLevelUp, parameters);
        }

        /// <summary>
        /// Increments and saves the persisted rewarded-video count before logging. The milestone
        /// check reads the new value, so the 10th call sends the x10 event. The context event goes
        /// out on every call, after any milestone event.
        /// </summary>
        public static void LogVideoAdWatch(VideoAdWatchContext context)
        {
            GlobalData.StatsData.RewardedVideosWatched ++;
            GlobalData.StatsData.Save();
            
            if (GlobalData.StatsData.RewardedVideosWatched == 10)
            {
                FirebaseAnalytics.LogEvent(Event10RewardedVideosWatched);
            } 
            else if (GlobalData.StatsData.RewardedVideosWatched == 50)
            {
                FirebaseAnalytics.LogEvent(Event50RewardedVideosWatched);
            }
            else if (GlobalData.StatsData.RewardedVideosWatched == 100)
            {
                FirebaseAnalytics.LogEvent(Event100RewardedVideosWatched);
            }
            FirebaseAnalytics.LogEvent(EventVideoAdWatchName, "context", context.ToString());
        }

        /// <summary>
        /// Sends only the milestone event for a count the caller supplies. It neither changes local
        /// stats nor logs a context event, and any count other than 10, 50 or 100 logs nothing.
        /// </summary>
        public static void LogVideoAdWatchServerSide(int count)
        {
            if (count == 10)
            {
                FirebaseAnalytics.LogEvent(Event10RewardedVideosWatched);
            }
            else if (count == 50)
            {
                FirebaseAnalytics.LogEvent(Event50RewardedVideosWatched);
            }
            else if (count == 100)
            {
                FirebaseAnalytics.LogEvent(Event100RewardedVideosWatched);
            }
        }

        /// <summary>
        /// Uses the built-in spend-virtual-currency event with the standard item name, currency
        /// name and value parameters, plus a custom "context" holding the enum member name. The
        /// currency is sent as its CurrencyID name.
        /// </summary>
        public static void LogVirtualCurrencySpend(CurrencySpendContext context, string itemName, CurrencyID currencyId, long amount)
        {
            Parameter[] parameters = new Parameter[]
            {
                new Parameter("context", context.ToString()),
                new Parameter(FirebaseAnalytics.ParameterItemName, itemName),
                new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, currencyId.ToString()),
                new Parameter(FirebaseAnalytics.ParameterValue, amount),
            };
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventSpendVirtualCurrency, parameters);
        }

        /// <summary>
        /// The free-open flag goes out as the string "True" or "False" from bool.ToString, while
        /// other methods here send flags as 1 or 0.
        /// </summary>
        public static void LogPiggyBankOpen(int moneyInPiggy, bool freeOpen, string tier)
        {
            Parameter[] parameters = new Parameter[]
            {
                new Parameter("moneyInside", moneyInPiggy),
                new Parameter("openedForFree", freeOpen.ToString()),
                new Parameter("tier", tier)
            };
            FirebaseAnalytics.LogEvent(EventPiggyBankOpened, parameters);
        }

        /// <summary>
        /// Logs only the tier the bank was downgraded from.
        /// </summary>
        public static void LogPiggyBankDowngraded(string fromTier)
        {
            Parameter[] parameters = new Parameter[]
            {
                new Parameter("fromTier", fromTier),
            };
            FirebaseAnalytics.LogEvent(EventPiggyBankDowngraded, parameters);
        }

        /// <summary>
        /// The tier is part of the event name rather than a parameter, so each tier is a separate
        /// event. The elapsed hours go out as a float parameter.
        /// </summary>
        public static void LogPiggyBankFilled(string tier, float hoursSinceCreated)
        {
            string eventName = EventPiggyBankFilled + tier;
            Parameter[] parameters = new Parameter[]
            {
                new Parameter("filledInHours", hoursSinceCreated),
            };
            FirebaseAnalytics.LogEvent(eventName, parameters);
        }

        /// <summary>
        /// The day index is sent unchanged; the doubled flag is sent as 1 or 0.
        /// </summary>
        public static void LogDailyRewardClaimed(int dayIndex, bool doubleAmount)
        {
            Parameter[] parameters = new Parameter[]
            {
                new Parameter("day", dayIndex),
                new Parameter("doubled", doubleAmount ? 1 : 0)
            };
            FirebaseAnalytics.LogEvent(EventDailyRewardClaimed, parameters);
        }

        public static void LogTutorialBegin()
        {
            FirebaseAnalytics.LogEvent(EventTutorialBegin);
        }

        public static void LogTutorialProgress(TutorialPart tutorialPart)
        {
            FirebaseAnalytics.LogEvent(EventTutorialProgress, "part", tutorialPart.ToString());
        }

        public static void LogTutorialComplete()
        {
            FirebaseAnalytics.LogEvent(EventTutorialComplete);
        }

        /// <summary>
        /// Sends the count both as a number and as a string, but scoreDifference only as a string,
        /// while LogMatchEnded sends it as a number.
        /// </summary>
        public static void LogMatchesPlayed(int matches, bool won, int scoreDifference)
        {
            Parameter[] parameters = new Parameter[]
            {
                new Parameter("count", matches),
                new Parameter("count_str", matches.ToString()),
                new Parameter("won", won ? 1 : 0),
                new Parameter("scoreDifference", scoreDifference.ToString())
            };
            FirebaseAnalytics.LogEvent(EventPlayerMatchesPlayed, parameters);

            // At exactly 10 matches, a second event is sent with the same parameter array.
            if (matches == 10)
            {
                FirebaseAnalytics.LogEvent(Event10PlayerMatchesPlayed, parameters);
            }
        }
        
        /// <summary>
        /// Logs a parameterless milestone event only for totals of 10, 50 or 100, with the name
        /// built from the count: 50 gives "matches_50x". Other totals log nothing.
        /// </summary>
        public static void LogTotalMatchesPlayed(int matches)
        {
            if (matches == 10
                || matches == 50
                || matches == 100)
            {
                string eventName = $"matches_{matches.ToString()}x";
                FirebaseAnalytics.LogEvent(eventName, null);
            }
        }

        /// <summary>
        /// Sends the win flag as 1 or 0 and the score difference as a number.
        /// </summary>
        public static void LogMatchEnded(bool won, int scoreDifference)
        {
            Parameter[] parameters = new Parameter[]
            {
                new Parameter("won", won ? 1 : 0),
                new Parameter("scoreDifference", scoreDifference)
            };
            FirebaseAnalytics.LogEvent(EventMatchEnded, parameters);
        }

        /// <summary>
        /// The numeric "match" parameter carries the running total, while "match_str" names the
        /// campaign slot: difficulty 2, season 1, match 5 gives "d2_s1_m5".
        /// </summary>
        public static void LogCampaignMatchEnded(int totalPlayed, int difficulty, int season, int match, bool won, int scoreDifference)
        {
            string matchName = $"d{difficulty}_s{season}_m{match}";

            Parameter[] parameters = new Parameter[]
            {
                new Parameter("match", totalPlayed),
                new Parameter("match_str", matchName),
                new Parameter("won", won ? 1 : 0),
                new Parameter("scoreDifference", scoreDifference)
            };
            FirebaseAnalytics.LogEvent(EventCampaignMatchEnded, parameters);
        }

        public static void LogQuestClick(string id, string type)
        {
            Parameter[] parameters = new Parameter[]
            {
                new Parameter("id", id),
                new Parameter("type", type)
            };
            FirebaseAnalytics.LogEvent(EventDailyQuestClicked, parameters);
        }

        /// <summary>
        /// Sends the price as one long value through the single-parameter LogEvent overload.
        /// </summary>
        public static void LogRevengeClick(long price)
        {
            FirebaseAnalytics.LogEvent(EventRevengeClicked, "price", price);
        }

        public static void LogTournamentPayment(long price)
        {
            FirebaseAnalytics.LogEvent(EventTournamentPayment, "price", price);
        }

        /// <summary>
        /// Same parameters as LogMatchEnded, under the tournament match event.
        /// </summary>
        public static void LogTournamentMatchEnded(bool won, int scoreDifference)
        {
            Parameter[] parameters = new Parameter[]
            {
                new Parameter("won", won ? 1 : 0),
                new Parameter("scoreDifference", scoreDifference)
            };
            FirebaseAnalytics.LogEvent(EventTournamentMatch, parameters);
        }

        public static void LogOpenedChests(string name)
        {
            FirebaseAnalytics.LogEvent(EventChestOpened, "name", name);
        }

        public static void LogPlayerUsedCards(string name)
        {
            FirebaseAnalytics.LogEvent(EventUsedCards, "name", name);
        }

        /// <summary>
        /// Sends the new level and the card name in the standard level and character parameters.
        /// </summary>
        public static void LogCardUpgrade(string card, int newLevel)
        {
            Parameter[] parameters = new Parameter[]
            {
                new Parameter(FirebaseAnalytics.ParameterLevel, newLevel),
                new Parameter(FirebaseAnalytics.ParameterCharacter, card)
            };
            FirebaseAnalytics.LogEvent(EventCardLevelUp, parameters);
        }

        public static void LogUpgradeCard(long price)
        {
            FirebaseAnalytics.LogEvent(EventUpgradeCard, "price", price);
        }

        public static void LogEvolveCard(long price)
        {
            FirebaseAnalytics.LogEvent(EventEvolveCard, "price", price);
        }

        public static void LogClanCreated()
        {
            FirebaseAnalytics.LogEvent(EventClanCreated);
        }

        public static void LogClanCardDonated()
        {
            FirebaseAnalytics.LogEvent(EventClanCardDonated);
        }

        public static void LogClanCardRequested()
        {
            FirebaseAnalytics.LogEvent(EventClanCardRequested);
        }

        /// <summary>
        /// Sends the card in the standard character parameter and an int price in the standard
        /// price parameter.
        /// </summary>
        public static void LogCardPurchase(string card, int price)
        {
            Parameter[] parameters = new Parameter[]
            {
                new Parameter(FirebaseAnalytics.ParameterCharacter, card),
                new Parameter(FirebaseAnalytics.ParameterPrice, price),
            };
            FirebaseAnalytics.LogEvent(EventCardPurchased, parameters);
        }

        /// <summary>
        /// The rewarded flag is sent as 1 or 0.
        /// </summary>
        public static void LogPromoCodeInsert(bool rewarded)
        {
            FirebaseAnalytics.LogEvent(EventPromoCodeReward, "rewarded", rewarded ? 1 : 0);
        }

        public static void LogCrossPromoShown(string cpName)
        {
            FirebaseAnalytics.LogEvent(EventCrossPromoShown, "name", cpName);
        }

        /// <summary>
        /// The action is an int code, passed through unchanged.
        /// </summary>
        public static void LogCrossPromoAction(string cpName, int action)
        {
            Parameter[] parameters = new Parameter[]
            {
                new Parameter("name", cpName),
                new Parameter("action", action)
            };
            FirebaseAnalytics.LogEvent(EventCrossPromoAction, parameters);
        }

        public static void LogServerSpecialOfferShown(string offerID)
        {
            FirebaseAnalytics.LogEvent(EventServerOfferShown, "offerID", offerID);
        }

        public static void LogServerSpecialOfferBought(string offerID)
        {
            FirebaseAnalytics.LogEvent(EventServerOfferBought, "offerID", offerID);
        }

        public static void LogPurchaseContext(string data)
        {
            FirebaseAnalytics.LogEvent(EventPurchaseContext, "data", data);
        }

        /// <summary>
        /// Logs every figure under the first-purchase-days event. The two totals are derived here:
        /// 12 matches won plus 3 campaign wins gives TotalMatchesWon 15.
        /// </summary>
        public static void LogFirstPurchase(
            float days,
            int matchesWon,
            int matchesPlayed,
            int cmpMatchesWon,
            int cmpMatchesPlayed)
        {
            Parameter[] parameters = new Parameter[]
            {
                new Parameter("Days", days),
                new Parameter("MatchesWon", matchesWon),
                new Parameter("MatchesPlayed", matchesPlayed),
                new Parameter("CmpMatchesWon", cmpMatchesWon),
                new Parameter("CmpMatchesPlayed", cmpMatchesPlayed),
                new Parameter("TotalMatchesWon", matchesWon + cmpMatchesWon),
                new Parameter("TotalMatchesPlayed", matchesPlayed + cmpMatchesPlayed),
            };

            FirebaseAnalytics.LogEvent(EventFirstPurchaseDays, parameters);
        }

        /// <summary>
        /// Builds the "part" value as type, "_Match", the number padded to four digits, then state.
        /// For num 7, type "Onb" and state "Won" this gives "Onb_Match0007Won". Numbers above 9999
        /// print in full.
        /// </summary>
        internal static void LogOnboardingMatchState(int num, string state, string type)
        {
            FirebaseAnalytics.LogEvent(EventTutorialProgress, "part", 
                string.Format("{1}_Match{0:0000}{2}", num, type, state));
        }

        /// <summary>
        /// Builds the "part" value as name, an underscore, then the number padded to five digits:
        /// name "Shop" with 3 gives "Shop_00003".
        /// </summary>
        internal static void LogOnboardingOtherEvent(string name, int num)
        {
            FirebaseAnalytics.LogEvent(EventTutorialProgress, "part", 
                string.Format("{1}_{0:00000}", num, name));
        }

        #region Share

        /// <summary>
        /// Success is sent as a float 1 or 0 in a single Parameter instead of an array.
        /// </summary>
        public static void LogShareCardDetail(bool success)
        {
            FirebaseAnalytics.LogEvent(EventSharedCardDetail, 
                new Parameter("success", success ? 1f : 0f));
        }

        /// <summary>
        /// This event and the deck-share event below carry no parameters.
        /// </summary>
        public static void LogShareCustomCardDetail()
        {
            FirebaseAnalytics.LogEvent(EventSharedCustomCardDetail);
        }

        public static void LogShareDeck()
        {
            FirebaseAnalytics.LogEvent(EventSharedDeck);
        }

        #endregion
    }
}
