/*
 * A saved set of tutorial and hint flags. Most flags are auto-properties with serialized backing
 * fields, so TutorialCompleted can set them by name through reflection. Three hint flags go
 * through Set methods that dispatch a signal only when the value changes. The signals are not
 * serialized and are created only when their property is first read, so a dispatch before then
 * reaches no one.
 */
using System;
using System.Collections.Generic;
using DorlaVia.Saving;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using PlayFab;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Data.Hints
{
    [Serializable]
    public class HintsSO : ASaveObject
    {
        /// <summary>
        /// NonSerialized keeps listeners out of saved data. These stay null until the public
        /// property is read.
        /// </summary>
        [NonSerialized] private Signal _onHintDissapearSignal;
        [NonSerialized] private Signal<bool> _onNewPlayerSignal;
        
        [SerializeField] private bool _cardUpgradeBought;
        [SerializeField] private bool _briefcaseUnlocked;
        [SerializeField] private bool _newPlayerInCollection;

        /// <summary>
        /// field: SerializeField serializes the compiler-generated backing field, so the
        /// auto-property persists like a plain field.
        /// </summary>
        [field: SerializeField] public bool AllTutorialsPlayed { get; private set; }
        public bool AllGameTutorialPlayed
        {
            get
            {
                // Example: with four multiplayer wins this is true even if every flag is false.
                return AllTutorialsPlayed || SoftCheckAllTutorialsPlayed || (GameTutorial3Played && GameTutorial4Played && GameTutorial5Played);
            }
            private set
            {
                // Only tutorials 3 to 5 are written, and the master flag is not.
                GameTutorial3Played = value;
                GameTutorial4Played = value;
                GameTutorial5Played = value;
            }
        }

        public bool SoftCheckAllTutorialsPlayed
        {
            // This value is derived from stats and not stored. The empty setter discards any
            // assignment, including one made by reflection.
            get => GlobalData.StatsData.MatchesWonMultiplayer > 3;
            set { }
        }

        [field: SerializeField] public bool Tutorial14Played { get; set; }

        [field: SerializeField] public bool GameTutorial1Played { get; set; }
        [field: SerializeField] public bool GameTutorial2Played { get; set; }
        [field: SerializeField] public bool GameTutorial3Played { get; set; }
        [field: SerializeField] public bool GameTutorial4Played { get; set; }
        [field: SerializeField] public bool GameTutorial5Played { get; set; }
        [field: SerializeField] public bool GameTutorial6Played { get; set; }
        [field: SerializeField] public bool GameTutorial7Played { get; set; }
        
        [field: SerializeField] public bool ChestTutorial1Played { get; set; }
        [field: SerializeField] public bool ChestTutorial2Played { get; set; }
        [field: SerializeField] public bool ChestTutorial3Played { get; set; }
        
        [field: SerializeField] public bool AlbumTutorial1Played { get; set; }
        [field: SerializeField] public bool AlbumTutorial2Played { get; set; }
        [field: SerializeField] public bool AlbumTutorial3Played { get; set; }
        [field: SerializeField] public bool AlbumTutorial3Start { get; set; }
        [field: SerializeField] public bool AlbumTutorial4Played { get; set; }
        [field: SerializeField] public bool AlbumTutorial4bStarted { get; set; }
        [field: SerializeField] public bool AlbumTutorial4bPlayed { get; set; }
        [field: SerializeField] public bool AlbumTutorial5Played { get; set; }
        [field: SerializeField] public bool AlbumTutorial1Running { get; set; }

        [field: SerializeField] public bool ClanTutoria1Played { get; set; }
        
        [field: SerializeField] public bool BossReadyTutorial { get; set; }
        
        public bool CardUpgradeBought 
        {
            get => _cardUpgradeBought;
            set => SetCardUpgradeBought(value);
        }

        public bool BriefcaseUnlocked
        {
            get => _briefcaseUnlocked;
            set => SetBriefcaseUnlocked(value);
        }

        public bool NewPlayerInCollection
        {
            get => _newPlayerInCollection;
            set => SetNewPlayerInCollection(value);
        }

        public Signal OnHintDissapearSignal
        {
            get
            {
                if (_onHintDissapearSignal == null)
                {
                    _onHintDissapearSignal = new Signal();
                }

                return _onHintDissapearSignal;
            }
        }

        public Signal<bool> OnNewPlayerSignal
        {
            get
            {
                if (_onNewPlayerSignal == null)
                {
                    _onNewPlayerSignal = new Signal<bool>();
            }
                return _onNewPlayerSignal;
            }
        }
   
        /// <summary>
        /// Resets the flags listed here. AlbumTutorial3Start, AlbumTutorial4bStarted and
        /// AlbumTutorial4bPlayed are not touched.
        /// </summary>
        public override void WriteDefaults()
        {
            GameTutorial1Played = false;
            GameTutorial2Played = false;
            GameTutorial3Played = false;
            GameTutorial4Played = false;
            GameTutorial5Played = false;
            GameTutorial6Played = false;
            GameTutorial7Played = false;

            AllTutorialsPlayed = false;
            GameTutorial1Played = false;
            
            Tutorial14Played = false;
            
            ChestTutorial1Played = false;
            ChestTutorial2Played = false;
            ChestTutorial3Played = false;
            
            AlbumTutorial1Played = false;
            AlbumTutorial2Played = false;
            AlbumTutorial3Played = false;
            AlbumTutorial4Played = false;
            AlbumTutorial5Played = false;
            AlbumTutorial1Running = false;
            ClanTutoria1Played = false;
            BossReadyTutorial = false;

            // The Set methods are used, so a reset from true dispatches to any listener already
            // attached.
            SetCardUpgradeBought(false);
            SetBriefcaseUnlocked(false);
            SetNewPlayerInCollection(false);
        }
        
        /// <summary>
        /// Sets the master flag and the listed flags to true, then reports the skip to PlayFab.
        /// ClanTutoria1Played, BossReadyTutorial and the album 3Start and 4b flags are not set
        /// here.
        /// </summary>
        public void SetAllTutorialsPlayed()
        {
            AllTutorialsPlayed = true;
            Tutorial14Played = true;
            
            GameTutorial1Played = true;
             
            
            GameTutorial1Played = true;
            GameTutorial2Played = true;
            GameTutorial3Played = true;
            GameTutorial4Played = true;
            GameTutorial5Played = true;
            GameTutorial6Played = true;
            GameTutorial7Played = true;
            
            ChestTutorial1Played = true;
            ChestTutorial2Played = true;
            ChestTutorial3Played = true;
            
            AlbumTutorial1Played = true;
            AlbumTutorial2Played = true;
            AlbumTutorial3Played = true;
            AlbumTutorial4Played = true;
            AlbumTutorial5Played = true;
            AlbumTutorial1Running = true;
            Singleton<PlayfabManager>.Instance.TutorialSkipped();
        }
        
        public void SetCardUpgradeBought(bool value)
        {
            // An equal value returns early, so repeating a set never dispatches again.
            if (_cardUpgradeBought != value)
            {
                _cardUpgradeBought = value;
                // The null-conditional call fires nothing if OnHintDissapearSignal has not yet
                // been read.
                _onHintDissapearSignal?.Dispatch();
            }
        }
        
        public void SetBriefcaseUnlocked(bool value)
        {
            if (_briefcaseUnlocked != value)
            {
                _briefcaseUnlocked = value;
                _onHintDissapearSignal?.Dispatch();
            }
        }

        public void SetNewPlayerInCollection(bool value)
        {
            if (_newPlayerInCollection != value)
            {
                _newPlayerInCollection = value;
                // Listeners receive the new value.
                _onNewPlayerSignal?.Dispatch(value);
            }
        }
        
        /// <summary>
        /// Each name must be the exact name of a public property on this type, and that property is
        /// set to true by reflection.
        /// </summary>
        public void TutorialCompleted(List<string> tutorialName, bool saveToServer = true)
        {
            var tutorialType = GetType();

            foreach (var name in tutorialName)
            {
                var propertyInfo = tutorialType.GetProperty(name);

                if (propertyInfo == null)
                {
                    Debug.LogErrorFormat("Tutorial flag '{0}' not found", name);
                    // An unknown name logs an error and returns at once. Earlier names stay set,
                    // later names are skipped, and nothing is sent to the server.
                    return;
                }
                
                propertyInfo.SetValue(this, true, null);
            }
            if (saveToServer)
            {
                // Sends the whole requested list, and is reached only when every name was found.
                Singleton<PlayfabManager>.Instance.TutorialCompleted(tutorialName);
            }
        }
    }
}
