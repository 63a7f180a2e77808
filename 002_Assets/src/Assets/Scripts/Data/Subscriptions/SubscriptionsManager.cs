/*
 * Holds the subscription definitions and the user's active subscriptions as dictionaries that are
 * created empty on first read. Replacing either dictionary dispatches OnSubscriptionDataUpdated.
 * Replacing the definitions first applies an optional filter that keeps only those with a given
 * number of days. GetRenewalTime computes the most recent period boundary at or before now.
 */
using System;
using DorlaVia.Utils;
using System.Collections.Generic;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Data.Subscriptions
{
    public class SubscriptionsManager : Singleton<SubscriptionsManager>
    {
        private Dictionary<string, SubscriptionDefinition> _subscriptionDefs;

        // Allows to filter the subscriptions that will be paid. (Useful for paying another products with A/B Testing)
        public int ABTestFilterOnlySubsWithNumOfDays = -1;
        public Dictionary<string, SubscriptionDefinition> SubscriptionDefs
        {
            get
            {
                if (_subscriptionDefs == null)
                {
                    _subscriptionDefs = new Dictionary<string, SubscriptionDefinition>();
                }
                return _subscriptionDefs;
            }
            set
            {
                // The filter runs before the dispatch so listeners see the filtered set; it
                // removes entries from the dictionary that was passed in.
                _subscriptionDefs = value;
                ABTestFilterSubscriptions();
                OnSubscriptionDataUpdated.Dispatch();
            }
        }

        private Dictionary<string, SubscriptionUserData> _activeSubscriptions;

        public int ActiveSubscriptionsVersion = -1;

        public Dictionary<string, SubscriptionUserData> ActiveSubscriptions
        {
            get
            {
                if (_activeSubscriptions == null)
                {
                    _activeSubscriptions = new Dictionary<string, SubscriptionUserData>();
                }
                return _activeSubscriptions;
            }
            set
            {
                _activeSubscriptions = value;
                OnSubscriptionDataUpdated.Dispatch();
            }
        }

        public void ABTestFilterSubscriptions()
        {
            // Zero or negative disables filtering.
            if (ABTestFilterOnlySubsWithNumOfDays <= 0) {
                return;
            }
            // Keys are collected first, because removing from a Dictionary while enumerating it
            // throws InvalidOperationException.
            var subsToRemove = new List<string>();
            foreach (var pair in SubscriptionDefs)
            {                
                if (pair.Value.NumOfDays != ABTestFilterOnlySubsWithNumOfDays) {
                    subsToRemove.Add(pair.Key);
                }
            }

            foreach (var productID in subsToRemove) {
                SubscriptionDefs.Remove(productID);
            }
        }

        // Use when purchase subscription
        public long GetRenewalTime(DateTime originalPurchaseTime, TimeSpan period)
        {
            var renewalTime = originalPurchaseTime;

            // Example: a purchase 100 days ago with a 30-day period steps forward to 20 days ahead
            // of now, then backs up one period to 10 days ago. A future purchase skips the loop
            // and yields one period before it. The period must be positive.
            while (renewalTime < DateTime.UtcNow)
            {
                renewalTime += period;
            }

            renewalTime -= period;

            // The result is in seconds since the Unix epoch.
            return DateTimeHelper.ToEpochTimeInSeconds(renewalTime);
        }

        public Signal OnSubscriptionDataUpdated = new Signal();

    }
}
