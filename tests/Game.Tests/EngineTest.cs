using System;
using System.Reflection;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Playfab;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.Server.Playfab;
using DorlaVia.View.Window;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Base of the tests: each test starts on a fresh engine stand-in with its own data folder, and
    /// with the game's static state as a new process has it.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected EngineTest()
        {
            StandIn.Reset();
            NewProcess();
        }

        public virtual void Dispose()
        {
            StandIn.Reset();
            NewProcess();
        }

        /// <summary>A new object with the component, as a scene would hold it.</summary>
        protected static T Make<T>(string name = null) where T : Component
        {
            return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
        }

        /// <summary>
        /// The game's static state as a new process has it: the tests share one process, so what
        /// an earlier run left (the saved data held in memory, the card caches, the opponent, the
        /// singletons that stay ended once their object is destroyed) is cleared here. The data
        /// folder is kept, so a run after this one plays the game's next start on the same device.
        /// </summary>
        public static void NewProcess()
        {
            foreach (var field in typeof(GlobalData).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            {
                if (!field.IsLiteral && !field.IsInitOnly) field.SetValue(null, null);
            }
            SetStatic(typeof(InventoryServer), "_instance", null);
            foreach (var type in new[] { typeof(SoccerCurrency), typeof(SoccerCampaignsManager), typeof(MultiplayerLeaguesManager) })
            {
                SetStatic(type, "_instance", null);
                SetStatic(type, "_applicationIsQuitting", false);
            }
            // A static signal that every window manager of the run listens to.
            var closeRequest = typeof(WindowDetail).GetField("WindowCloseRequest", BindingFlags.Static | BindingFlags.NonPublic);
            closeRequest.SetValue(null, Activator.CreateInstance(closeRequest.FieldType));
            CardData.ClearCatchedData();
            Card.ClearCatchedCard(true);
            PlayfabManager.Currencies = null;
            MultiplayerData.CurrentOpponent = null;
            MultiplayerData.NextOpponent = null;
            MultiplayerData.IsCurrentlyGettingOpponent = false;
        }

        private static void SetStatic(Type type, string name, object value)
        {
            type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
        }
    }
}
