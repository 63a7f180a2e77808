/*
 * Video-ad reward button that grants a chest-specific reward. It stays unavailable until the
 * player has played NumOfMatchesRequired multiplayer matches. After a watched ad it picks the
 * MultiReward matching ChestID, grants the first generated currency amount and logs the watch to
 * Firebase under a chest-specific context.
 */
using System;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data.ConditionalReward;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Utils.Firebase;
using UnityEngine;

namespace Assets.Scripts.Mobile
{
    public class OpenChestVideoReward : VideoRewardButton
    {
        public ChestID ChestID;
        /// <summary>
        /// Compared with StatsData.MatchesPlayedMultiplayer, so a value of zero or less never
        /// blocks.
        /// </summary>
        public int NumOfMatchesRequired;
        
        public MultiReward WoodenMultirewardID;
        public MultiReward SilverMultirewardID;
        public MultiReward GoldMultirewardID;
        public MultiReward DiamondMultirewardID;

        /// <summary>
        /// The match requirement is checked first, and the base rules are not consulted while it is
        /// unmet.
        /// </summary>
        public override bool CanBeActivated()
        {
            if (StatsData.MatchesPlayedMultiplayer < NumOfMatchesRequired)
            {
                return false;
            }
            
            return base.CanBeActivated();
        }
        
        /// <summary>
        /// While too few matches are played this returns without activating, and the reset flag is
        /// not passed on.
        /// </summary>
        public override void ActivateIfReady(bool reset)
        {
            if (StatsData.MatchesPlayedMultiplayer < NumOfMatchesRequired)
            {
                return;
            }
            
            base.ActivateIfReady(reset);
        }

        /// <summary>
        /// Assigns the inherited MultiReward, so the chest-specific reward stays set on the button
        /// after this call.
        /// </summary>
        protected override void OnRewarded()
        {
            FirebaseManager.VideoAdWatchContext firebaseContext; 
            
            switch (ChestID)
            {
                case ChestID.Wooden:
                    MultiReward = WoodenMultirewardID;
                    firebaseContext = FirebaseManager.VideoAdWatchContext.ChestWoodenGift;
                    break;
                case ChestID.Silver:
                    MultiReward = SilverMultirewardID;
                    firebaseContext = FirebaseManager.VideoAdWatchContext.ChestSilverGift;
                    break;
                case ChestID.Gold:
                    MultiReward = GoldMultirewardID;
                    firebaseContext = FirebaseManager.VideoAdWatchContext.ChestGoldGift;
                    break;
                case ChestID.Diamond:
                    MultiReward = DiamondMultirewardID;
                    firebaseContext = FirebaseManager.VideoAdWatchContext.ChestDiamondGift;
                    break;
                default:
                    // An unlisted ChestID throws before any reward is granted or logged.
                    throw new ArgumentOutOfRangeException();
            }

            if (MultiReward != null)
            {
                var currencyAmounts = new System.Collections.Generic.List<CurrencyAmount>();
                var cardAmounts = new System.Collections.Generic.List<CardAmount>();
                MultiReward.ConditionalReward.GenerateRewards(ref currencyAmounts, ref cardAmounts, true);
                
                // Only the first generated currency entry is added to the balance and shown
                // through CurrencyDisplay.
                if (currencyAmounts.Count > 0)
                {
                    Currency.Instance.AddCurrency(currencyAmounts[0]);
                    
                    CurrencyDisplay.SetCurrency(currencyAmounts[0]);
                }
            }
            
            // Logged even when the selected MultiReward is null.
            FirebaseManager.LogVideoAdWatch(firebaseContext);
        }
    }
}
