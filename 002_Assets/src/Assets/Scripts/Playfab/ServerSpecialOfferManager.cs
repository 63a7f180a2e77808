/*
 * Holds the singleton list of special offers built from server JSON and links each offer to a
 * timer in PSLTimerManager's offer timer set. Each ServerSpecialOffer constructor parses its type
 * string, reads the price object and fills only the fields its type uses. The list must be filled
 * before StartSpecialOfferTimers runs, because that method starts one timer per offer listed at
 * that moment. Removing an offer only drops its list entry and touches no timer.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Timers;
using DorlaVia.Utils;
using PlayFab.Json;

namespace Assets.Scripts.Playfab
{
        public class ServerSpecialOfferManager : Singleton<ServerSpecialOfferManager>
        {
            public List<ServerSpecialOffer> AvailableOffers = new List<ServerSpecialOffer>();

            /// <summary>
            /// Returns 0 when the timer set is absent, so callers cannot tell a missing timer set
            /// from an expired offer.
            /// </summary>
            public int TimeRemaining
            {
                get
                {
                    if (PSLTimerManager.ServerSpecialOfferTimersRef != null)
                    {
                        return PSLTimerManager.ServerSpecialOfferTimersRef.GetRemainingTimeFirstExpired();
                    }
                    return 0;
                }
            }

            public void StartSpecialOfferTimers()
            {
                for (int i = 0; i < AvailableOffers.Count; i++)
                {
                    // When the timer set is absent, no timers start, but the offers stay in the
                    // list.
                    if (PSLTimerManager.ServerSpecialOfferTimersRef != null)
                    {
                        PSLTimerManager.ServerSpecialOfferTimersRef.StartServerSpecialOfferTimer(AvailableOffers[i].ID, AvailableOffers[i].TimeRemaining);
                    }
                }
            }

            public void RemoveSpecialOfferFromList(string offerID)
            {
                // Scans from the end and stops at the first hit, so only the last entry with this
                // ID is removed and earlier duplicates remain.
                for (int i = AvailableOffers.Count - 1; i >= 0; i--)
                {
                    if (AvailableOffers[i].ID == offerID)
                    {
                        AvailableOffers.RemoveAt(i);
                        break;
                    }
                }
            }

            public class ServerSpecialOffer
            {
                public string ID;
                public ServerSpecialOfferType Type;
                public ChestID ChestContent;
                public CardOffer CardContent;
                public ServerSpecialOfferPrice Price;
                public int CoinMultiplier;
                public int EffectDuration;
                public int TimeRemaining;
                public int Discount;

                public struct ServerSpecialOfferPrice
                {
                    public int From;
                    public int To;
                }

                public enum ServerSpecialOfferType
                {
                    Chest,
                    Card,
                    CoinsIncome,
                    NoChestTimers,
                    TailoredCard
                }

                /// <summary>
                /// The server values arrive as untyped JSON, so content and price are cast here and
                /// their shape depends on the offer type.
                /// </summary>
                public ServerSpecialOffer(string id, string type, object content, int timeRemaining, object price, int effectDur, int coinMultiplier, int discount)
                {
                    ID = id;
                    // The comparison ignores case, so "chest" and "CHEST" both give Chest; a
                    // string with no matching name throws.
                    Type = (ServerSpecialOfferType)Enum.Parse(typeof(ServerSpecialOfferType), type, true);
                    TimeRemaining = timeRemaining;

                    // Price must be a JSON object with "from" and "to" keys, or the indexing below
                    // fails.
                    JsonObject p = price as JsonObject;
                    Price = new ServerSpecialOfferPrice();
                    Price.From = Convert.ToInt32(p["from"]);
                    Price.To = Convert.ToInt32(p["to"]);

                    // Discount is stored only for chest and card offers and stays 0 for the
                    // others.
                    if (Type == ServerSpecialOfferType.Chest)
                    {
                        // For chests, content is a plain name string that is converted to a
                        // ChestID.
                        ChestContent = ChestIDUtils.ChestStringToID(content.ToString());
                        Discount = discount;
                    }
                    else if (Type == ServerSpecialOfferType.Card || Type == ServerSpecialOfferType.TailoredCard)
                    {
                        // For card offers, content is an object whose "id" is mapped to a card
                        // enum and whose "amount" becomes numBought.
                        JsonObject c = content as JsonObject;
                        CardContent = new CardOffer();
                        CardContent.cardID = CardIDUtils.ToEnum((string)c["id"]);
                        CardContent.numBought = Convert.ToInt32(c["amount"]);
                        Discount = discount;
                    }
                    else if (Type == ServerSpecialOfferType.CoinsIncome)
                    {
                        EffectDuration = effectDur;
                        CoinMultiplier = coinMultiplier;
                    }
                    else
                    {
                        EffectDuration = effectDur;
                    }
                }
            }
        }
    }
