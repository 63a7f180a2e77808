using System;
using System.Reflection;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using DorlaVia.View.Window.Behaviour;
using Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>A window of the scene whose prefab is not in the tree: records what it was opened with.</summary>
    public class MatchWindowProbe : BaseWindowController
    {
        public object Context;

        public override void PrepareToOpenWindow(object context)
        {
            base.PrepareToOpenWindow(context);
            Context = context;
        }
    }

    /// <summary>
    /// Base of the tests: each test starts on a fresh engine stand-in with its own data folder, and
    /// with the game's static state as a new process has it. Its static members build the parts of
    /// the scenes that the tests share.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        private readonly ITestOutputHelper _output;

        protected EngineTest()
        {
            StandIn.Reset();
            NewProcess();
        }

        /// <summary>A test whose output shows the exceptions that its run logged.</summary>
        protected EngineTest(ITestOutputHelper output) : this()
        {
            _output = output;
        }

        public virtual void Dispose()
        {
            if (_output != null)
            {
                foreach (var e in StandIn.Exceptions) _output.WriteLine(e.ToString());
            }
            StandIn.Reset();
            NewProcess();
        }

        /// <summary>A new object with the component, as a scene would hold it.</summary>
        public static T Make<T>(string name = null) where T : Component
        {
            return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
        }

        /// <summary>A child object of a prefab or a scene object.</summary>
        public static GameObject Part(Component parent, string name)
        {
            return Scenes.Child<RectTransform>(parent, name).gameObject;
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
            MultiplayerData.PlayerName = "Unnamed";
        }

        /// <summary>Ends the run and starts a new one on the same device (its saved data kept).</summary>
        public static void Restart()
        {
            StandIn.Reset(Application.persistentDataPath);
            NewProcess();
        }

        public static void SetStatic(Type type, string name, object value)
        {
            type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
        }

        /// <summary>Calls a method that the engine or a clip would call (a message, an animation event, an IMGUI button).</summary>
        public static void Call(object target, string method, params object[] args)
        {
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
        }

        /// <summary>
        /// The window manager, the screen manager and the window extensions on Game, and the sound
        /// model that the windows play through, as the managers' scene holds them.
        /// </summary>
        public static WindowManager GameWindows()
        {
            Make<SoundModel>();
            var windows = Scenes.MakeWindows(Singleton<Assets.Scripts.Core.Game>.Instance).WindowManager;
            StandIn.RunFrame();
            return windows;
        }

        /// <summary>
        /// A window's prefab with its controller, filled as the prefab holds it, registered in
        /// Resources where the window's definition points; the definition is the window manager's.
        /// </summary>
        public static T Window<T>(string id, Action<T> fill = null) where T : BaseWindowController
        {
            var controller = Scenes.Inactive<T>(id);
            if (fill != null)
            {
                fill(controller);
            }
            var definition = ScriptableObject.CreateInstance<WindowDefinition>();
            definition.ID = id;
            definition.ResourcePath = "Windows/" + id;
            definition.PoolingBehaviour = WindowHidingBehaviour.Deactivate;
            Resources.Register(definition.ResourcePath, controller.gameObject);
            Singleton<WindowManager>.Instance.WindowDefinitions.Add(definition);
            return controller;
        }

        /// <summary>The controller of the opened window with the ID, or null.</summary>
        public static T Opened<T>(string id) where T : BaseWindowController
        {
            var window = Singleton<WindowManager>.Instance.GetOpenedWindow(id);
            return window == null ? null : (T)window.WindowController;
        }

        /// <summary>A window whose prefab is not in the tree, recording what it is opened with.</summary>
        public static void ProbeWindow(string id)
        {
            Window<MatchWindowProbe>(id);
        }

        /// <summary>What the probe window with the ID was opened with, while it is open.</summary>
        public static object OpenedWith(string id)
        {
            var window = Opened<MatchWindowProbe>(id);
            return window == null ? null : window.Context;
        }

        /// <summary>
        /// Logs the device in through PlayfabManager, with the given parts on the server object,
        /// and waits for the loading: the device holds the main wallet with the piggy bank and its
        /// saved team, the server answers the next opponent. serverSetUp then changes the player's
        /// server data and the device logs in again.
        /// </summary>
        public static PlayfabManager LogIn(Action<string> serverSetUp, params Type[] parts)
        {
            Scenes.MakeWallet();
            Scenes.MakePiggyBank();
            GlobalData.CampaignGlobalData.SetPlayerTeamCardID(0, CardID.Troll_0);
            Scenes.RegisterServerAnswers();
            var manager = PlayfabManager.Instance;
            foreach (var part in parts)
            {
                manager.gameObject.AddComponent(part);
            }
            manager.Login();
            Assert.True(StandIn.RunUntil(() => !manager.IsLoading, 300));
            if (serverSetUp != null)
            {
                serverSetUp(manager.PlayfabId);
                manager.Login();
                Assert.True(StandIn.RunUntil(() => !manager.IsLoading, 300));
            }
            return manager;
        }
    }
}
