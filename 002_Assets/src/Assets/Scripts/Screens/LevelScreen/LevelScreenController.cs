/*
 * Runs the match screen around a MatchManager. PrepareScreen reads LevelSettings from the
 * parameters and picks between the autoplay button and the tutorial arrow by matches played. It
 * then passes the settings to MatchManager, starts battle music and enables the start animators.
 * OnScreenReady later triggers their deal animation and, for players with at most one win, a
 * tutorial. The options button and the back key open the in-game settings window, whose surrender
 * result goes to MatchManager.Surrender. In campaign matches a potions button opens a shop, whose
 * purchases are applied one by one. Pausing freezes Time.timeScale.
 */
using UnityEngine;
using DorlaVia.Utils;
using UnityEngine.UI;
using DorlaVia.EditorUtils.EditorAttributes;
using System.Collections;
using Assets.Scripts.Data;
using DorlaVia.View.Window;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Utils;
using Assets.Scripts.Windows;

namespace Assets.Scripts.Screens.LevelScreen
{
    public class LevelScreenController : PuppetBaseScreenController
    {
        [Header("UI")]
        public Button OptionsButton;
        public Button AutoplayButton;
        public GameObject TutArrowNextTurn;
        public Button Potions;
        public GameObject PotionAlarm;

        [Header("Screen Objects")]
        public Camera Camera;

        [Space(10)]
        public MatchManager MatchManager;
        public LevelSettings Settings;
        public Animator[] StartAnimators;  

        [Space(10)]
        [SerializeField]
        [DisableInInspector]
        private bool _paused;
        /// <summary>
        /// Setting Paused goes through SetPaused, which saves and restores the time scale.
        /// </summary>
        public bool Paused
        {
            get
            {
                return _paused;
            }
            set
            {
                SetPaused(value);
            }
        }
        private OfferPotionsWindowController.PotionsInfo _infoPotions;

        private float _previousTimeScale;
        #region Inits
        /// <summary>
        /// Each listener added here is removed in OnDisable under the same conditions, so repeated
        /// enabling never stacks duplicate handlers.
        /// </summary>
        void OnEnable()
        {
            if (OptionsButton != null)
                OptionsButton.onClick.AddListener(OnOptionsClicked);

            if(Potions != null)
                Potions.onClick.AddListener(OnPotionsClicked);

            if (MatchManager != null && Potions != null)
                MatchManager.OnShowTurnControl.AddListener(ShowPotions);
        }
        void OnDisable()
        {
            if (OptionsButton != null)
                OptionsButton.onClick.RemoveListener(OnOptionsClicked);

            if (Potions != null)
                Potions.onClick.RemoveListener(OnPotionsClicked);

            if (MatchManager != null && Potions != null)
                MatchManager.OnShowTurnControl.RemoveListener(ShowPotions);
        }

        public override void PrepareScreen(object[] list)
        {
            base.PrepareScreen(list);

            Settings = ParamUtils.GetType<LevelSettings>(list);

            // Example: with ShowAutoplayAfterMatches at 3, a player with 0 to 3 multiplayer
            // matches gets no autoplay button. The arrow shows only if tutorial 5 was played or
            // more than 2 matches were played. From 4 matches on, the button shows and the arrow
            // hides.
            if (GlobalData.StatsData.MatchesPlayedMultiplayer <= GlobalData.ApplicationDataLoaded.ShowAutoplayAfterMatches)
            {
                if (TutArrowNextTurn)
                {
                    if(GlobalData.HintsData.GameTutorial5Played || GlobalData.StatsData.MatchesPlayedMultiplayer > 2)
                        TutArrowNextTurn.gameObject.SetActive(true);
                    else
                        TutArrowNextTurn.gameObject.SetActive(false);
                }
                AutoplayButton.gameObject.SetActive(false);
            }
            else
            {
                if(TutArrowNextTurn)
                    TutArrowNextTurn.gameObject.SetActive(false);
                AutoplayButton.gameObject.SetActive(true);
            }


            // Initialize does nothing when Settings is null, so neither match settings nor music
            // are applied.
            Initialize();

            if (StartAnimators != null)
            {
                for (int i = 0; i < StartAnimators.Length; i++)
                {
                    StartAnimators[i].enabled = true;
                }
            }
            // Potion state is fresh on every prepare, so purchases from an earlier match do not
            // carry over.
            _infoPotions = new OfferPotionsWindowController.PotionsInfo();
        }

        protected override void HideScreen()
        {
            base.HideScreen();
        }



        public override void OnScreenReady()
        {
            base.OnScreenReady();

            // Invoke takes method names as strings, so renaming StartAnimation or
            // StartTutorialDelay breaks these calls without a compile error.
            Invoke("StartAnimation", 0.5f);

            if (GlobalData.StatsData.MatchesWonMultiplayer <= 1)
                Invoke("StartTutorialDelay", 1f);
        }

        private void StartAnimation()
        {
            if (StartAnimators != null)
            {
                for (int i = 0; i < StartAnimators.Length; i++)
                {
                    StartAnimators[i].SetTrigger("Deal");
                }
            }
        }
        private void ShowPotions(bool show)
        {
            if (Potions == null)
            {
                return;
            }
            // Outside campaign the button stays hidden, whatever the show flag is.
            if(MatchManager.IsCampaing)
            {
                Potions.gameObject.SetActive(show);
                PotionAlarmUpdate();
            }
            else
            {
                Potions.gameObject.SetActive(false);
            }
        }

        private void PotionAlarmUpdate()
        {
            if(PotionAlarm != null)
            {
                // _allBought ends true, turning the alarm on, unless Bought has exactly three
                // entries and all of them are true. Example: [true, true, false] or a null array
                // lights the alarm, while [true, true, true] turns it off.
                bool _allBought = true;
                if (_infoPotions.Bought != null && _infoPotions.Bought.Length == 3)
                {
                    bool allBought = true;
                    for (int i = 0; i < _infoPotions.Bought.Length; i++)
                    {
                        allBought &= _infoPotions.Bought[i];
                    }
                    _allBought = !allBought;
                 }
                PotionAlarm.SetActive(_allBought);
            }
        }


        private void StartTutorialDelay()
        {
            // Both checks read the same win count, so at most one tutorial runs.
            if (GlobalData.StatsData.MatchesWonMultiplayer == 0)
            {
                MatchManager.RunFirstLevelTutorial();
            }

            if (GlobalData.StatsData.MatchesWonMultiplayer == 1)
            {
                MatchManager.RunSecondLevelTutorial();
            }
        }

        public override void OnScreenActiveChange(bool active)
        {
            base.OnScreenActiveChange(active);

            if (!active)
            {
                // Leaving the screen restores normal time, so a pause here does not freeze other
                // screens.
                Time.timeScale = 1;
            }
        }
        #endregion

        public override void HandleBackKeyPress()
        {
            // Unlike the options button, the back key plays a click sound and passes true as the
            // second SettingsSetup argument.
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            var isTutorial = Settings.IsTutorial;
            WindowManager.Instance.OpenWindowOnRoot(WindowID.SettingsIngame, new SettingsSetup(isTutorial, true), OnOptionsClosed);
        }

        #region Options button and click
        private void OnOptionsClicked()
        {
            var isTutorial = Settings.IsTutorial;
            WindowManager.Instance.OpenWindowOnRoot(WindowID.SettingsIngame, new SettingsSetup(isTutorial), OnOptionsClosed);
        }

        private void OnPotionsClicked()
        {
            WindowManager.Instance.OpenWindowOnRoot(WindowID.OfferPotions, _infoPotions, OnPotionReturn);
        }

        private void OnPotionReturn(WindowReturnData windowReturnData)
        {
            if (windowReturnData.Result is OfferPotionsWindowController.PotionsInfo)
            {
                // Other result types are ignored. The coroutine keeps its own reference to the
                // bought list, so nulling the field afterwards does not stop it. The next time the
                // window opens, it gets info without stale purchases.
                _infoPotions = (OfferPotionsWindowController.PotionsInfo)windowReturnData.Result;
                if(_infoPotions.BoughtPotions != null && _infoPotions.BoughtPotions.Count > 0)
                {
                    StartCoroutine(UsePotionsCorutine(_infoPotions.BoughtPotions));
                }
                    
                _infoPotions.BoughtPotions = null;
                PotionAlarmUpdate();
            }
        }

        /// <summary>
        /// Applies potions in order with half-second gaps. WaitForSeconds uses scaled time, so the
        /// sequence halts while the game is paused.
        /// </summary>
        IEnumerator UsePotionsCorutine(System.Collections.Generic.List<OfferPotionsWindowController.Potion> potions)
        {
            for (int i = 0; i < potions.Count; i++)
            {
                OfferPotionsWindowController.UsePotion(potions[i], MatchManager);
                yield return new WaitForSeconds(0.5f);
            }
        }

        private void OnOptionsClosed(WindowReturnData windowReturnData)
        {
            // Only the exact string result "surrender" triggers it; closing the window any other
            // way does nothing.
            if (windowReturnData.Result is string && (string) windowReturnData.Result == "surrender")
            {
                MatchManager.Surrender();
            }
        }

        #endregion

        #region Initialization

        private void Initialize()
        {
            if (Settings != null)
            {
                InitFromSettings();
            }
        }

        private void SetPaused(bool state)
        {
            // The early return keeps a second pause from overwriting the saved scale with 0.
            // Example: at scale 1, pausing saves 1 and sets 0, and unpausing restores 1.
            if (_paused == state)
            {
                return;
            }

            if (state)
            {
                _previousTimeScale = Time.timeScale;
                Time.timeScale = 0;
            }
            else
            {
                Time.timeScale = _previousTimeScale;
            }

            _paused = state;
        }

        private void InitFromSettings()
        {
            if (Settings != null)
            {
                if (MatchManager != null)
                {
                    MatchManager.ApplySettings(Settings);
                }

                SoundManager.SetCrossDuration(1f);
                AudioClip[] tracks = { SoundModel.Instance.BattleMusic1, SoundModel.Instance.BattleMusic2 };
                SoundManager.PlayList(tracks);
            }
        }
        #endregion

        public override void HandleGameEvent(string eventID, out bool stopPropagation, object param = null)
        {
            // The event still reaches the base handler, which sets stopPropagation.
            if (eventID == "SkipTutorial")
                MatchManager.TutorialSkiped();

            base.HandleGameEvent(eventID, out stopPropagation, param);
        }
    }
}
