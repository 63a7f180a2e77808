/*
 * Runs one turn-based card match between two team controllers and broadcasts each phase through
 * signals that the HUD and tutorials subscribe to. ApplySettings sets up the HUD, background and
 * both teams for a multiplayer or campaign match. The faction-bonus and resort reports then lead
 * through StartAnim into StartGame; tutorials call StartGame directly. Each turn, a prepare phase
 * (PrepareState) or both teams reporting ready (NextTurnReady) starts the single Turn coroutine,
 * which resolves the attacks and plans the next turn. TeamEliminated or Surrender leads to
 * EndGame, which either offers a revive or, after a delay, sends results, updates statistics and
 * opens the after-level window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.Graphic;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.HUD;
using Assets.Scripts.Managers;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows;
using DorlaVia;
using DorlaVia.EditorUtils;
using DorlaVia.I2Utils;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using DorlaVia.Timer;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.Scripts.Utils;
using I2.Loc;
using Assets.Scripts.Screens.MatchUI;
using Assets.Scripts.UI;
using TMPro;

namespace Assets.Scripts.SoccerMatchManager
{
	public class MatchManager : MonoBehaviour
	{
		/// <summary>
		/// Only Victory and Defeat are ever assigned, by ProceedEndGame; BattleResult stays Draw
		/// until a match has ended.
		/// </summary>
		public enum Result
		{
			Victory,
			Draw,
			Defeat
		};
		
		private enum ControlType
		{
			Autoplay,
			Controls
		}

		/// <summary>
		/// None holds until the first PrepareState; PrepareAndWait runs a WaitOnAskTime countdown
		/// before OnSwitchWaitEnd; Prepare waits with no countdown; Switch pauses the prepare timer
		/// while a team swaps cards; Turn covers the attack resolution in Turn().
		/// </summary>
		private enum TurnState
		{
			None,
			PrepareAndWait,
			Prepare,
			Switch,
			Turn
		}
		
		/// <summary>
		/// player1 is the local side: the NextTurn button, the AI toggle and the arrow hints act on
		/// it, and player2 is always treated as the opponent.
		/// </summary>
		public LevelTeamController player1, player2;

		public WinnerTableActivator WinnerTable;

		/// <summary>
		/// ApplySettings overwrites this for multiplayer and campaign settings; for any other
		/// settings type the inspector value is kept.
		/// </summary>
		public bool IsCampaing;

		public CardViewConfig Config;
		
		public FireworksInstantiator Fireworks;

		public string TutorialPrefabLocation;
		public string Tutorial2PrefabLocation;
		public ConfirmationWindowSetup TutorialEndConfirmationSetup;
		
		public ToggleButton AIToggleButton;
		public ToggleButton SpeedToggleButton;
		public bool ShowSpeedUp = true;
		/// <summary>
		/// Written straight into the global Time.timeScale, so WaitForSeconds and deltaTime timers
		/// speed up with it; at 4, the 0.7 s pauses in Turn last 0.175 real seconds.
		/// </summary>
		public float SpeedOnSpeedUp = 4f;
		public Button PauseButton;
		
		public Button NextTurn;
		public GameObject TurnControl;
		public GameObject ArrowHint;
		public GameObject SwitchControl;
		public Localize TurnStatus;
		public I2TermSelector ReadyTerm;
		public I2TermSelector NextTurnTerm;
		public Image TurnTimer;
		public TextMeshProUGUI NextTurnText;
		
		public bool SkipIntro;
		public RuntimeAnimatorController CardAnimCtrl;
		
		[HideInInspector]
		public LevelBackgroundPreset LevelBackgroundPreset;
		
		public BackgroundManager Background;
		public LevelSettings Settings;

		private Signal<bool> _onShowTurnControl = new Signal<bool>();
		private Signal _onStartBattle = new Signal();
		private Signal<bool> _onEndBattle = new Signal<bool>();
		private Signal _onTurnStart = new Signal();
		private Signal _onStartPrepareState = new Signal();
		private Signal<bool> _onStartSwitchState = new Signal<bool>();
		
		[Header("Prototypes")]
		public float PrepareTime = 15;
		/// <summary>
		/// Switch budget for one whole prepare phase: PrepareState never resets its switch counter
		/// within a call, so several switches in one phase share these seconds.
		/// </summary>
		public float SwitchTime = 10;
		public float WaitOnAskTime = 7;
		public float WaitOnAskTimeFirstRound = 10;
		/// <summary>
		/// Gates the NextTurnBlinking object; the blink is shown only while this is true and the
		/// NextTurn button is interactable.
		/// </summary>
		private bool _blinkingActive = true;

		public Signal<bool> OnShowTurnControl
		{
			get { return _onShowTurnControl; }
		}

		public Signal OnStartBattle
		{
			get { return _onStartBattle; }
		}

		public Signal<bool> OnEndBattle
		{
			get { return _onEndBattle; }
		}

		public Signal OnTurnStart
		{
			get { return _onTurnStart; }
		}

		public Signal OnStartPrepareState
		{
			get { return _onStartPrepareState; }
		}

		public Signal<bool> OnStartSwitchState
		{
			get { return _onStartSwitchState; }
		}

		/// <summary>
		/// Dispatches 1 when player1 starts switching and 2 for any other team.
		/// </summary>
		public Signal<int> OnPlayerSetSwitching { get; } = new Signal<int>();
		public Signal OnEndTurn { get; } = new Signal();
		private Signal<float> _onSwitchTickTimer = new Signal<float>();

		public Signal<float> OnSwitchTickTimer
		{
			get { return _onSwitchTickTimer; }
		}
		
		private Signal _onSwitchWaitEnd = new Signal();
		
		public Signal OnSwitchWaitEnd
		{
			get { return _onSwitchWaitEnd; }
		}
		
		/// <summary>
		/// Written only by StartSwitch, PrepareState and Turn; PrepareState reads it each frame to
		/// choose between the switch timer, the ask countdown and plain waiting.
		/// </summary>
		private TurnState _controlState = TurnState.None;
		
		[Header("HUD")]
		public GameObject OpponentTeamTitle;
		public GameObject PlayerTeamTitle;
		
		public GameObject FlagPlayer;
		public Image FlagPlayerImage;
		public TextMeshProUGUI FlagPlayerText;

		public FlagDisplayOpponent FlagOpponent;
		public Image FlagOpponentImage;
		public TextMeshProUGUI FlagOpponentText;
		
		public NameDisplayOpponent OpponentNameDisplay;
		
		public GameObject CrownsPlayer;
		public GameObject CrownsOpponent;
		/// <summary>
		/// Set by ApplySettings and cleared in the first frame of PrepareState's loop, so only the
		/// opening prepare phase can choose Prepare over PrepareAndWait.
		/// </summary>
		public bool FirstRound;
		
		public GameObject ProfileLevelPlayer;
		public GameObject ProfileLevelOpponent;
		
		// Internal
		private bool _playerReadyOneAfterAnim;
		/// <summary>
		/// Together with the field above, these are set by FactionBonusAdded and ResortComplete;
		/// StartAnim clears both before waiting on them, so only resort reports that come after it
		/// starts can release it.
		/// </summary>
		private bool _playerReadyTwoAfterAnim;
		public bool IsTournament { get; private set; }
		
		/// <summary>
		/// Non-null while a Turn coroutine runs; NextTurnStart checks it so that only one Turn runs
		/// at a time, and Turn and EndGame set it back to null.
		/// </summary>
		private Coroutine _turnCorutine;
		private TutorialBaseController _tutorialLevelController;
		[SerializeField]
		private GameObject NextTurnBlinking;
		/// <summary>
		/// True from StartGame until EndGame, and again after a revive; NextTurnReady, PrepareState
		/// and Turn all check it before moving the match on.
		/// </summary>
		private bool _runningGame = false;
		public bool RunningGame => _runningGame;
		/// <summary>
		/// A fresh instance is made per ApplySettings and handed to the revive window; an accepted
		/// revive replaces it with the window's returned info.
		/// </summary>
		public Assets.Scripts.Windows.ReviveOfferWindowController.ReviveOfferInfo reviveInfo;
		public Result BattleResult = Result.Draw;

		
		/// <summary>
		/// Must run before the start sequence: it fills Settings, which later steps read, and it
		/// resets FirstRound and reviveInfo for the new match.
		/// </summary>
		public void ApplySettings(LevelSettings settings)
		{
			Settings = settings;
			reviveInfo = new Assets.Scripts.Windows.ReviveOfferWindowController.ReviveOfferInfo();
			if (Settings is MultiplayerLevelSettings)
			{
				MultiplayerLevelSettings multyplayerSettings = Settings as MultiplayerLevelSettings;
				// A tutorial match never counts as a tournament, whatever the multiplayer settings
				// say.
				this.IsTournament = !settings.IsTutorial && multyplayerSettings.IsTournament;

				if (OpponentNameDisplay != null)
				{
					OpponentNameDisplay.SetName(PlayfabManager.Instance.OpponentName);
				}

				if (CrownsPlayer)
				{
					CrownsPlayer.SetActive(true);
				}

				if (CrownsOpponent)
				{
					CrownsOpponent.SetActive(true);
				}

				if (FlagOpponent)
				{
					FlagOpponent.InitializeFromLevelSettings(multyplayerSettings);
				}
				
				if (Background)
				{
					// The background follows the season reached by crowns but is capped one past
					// the last defeated boss; crowns giving 4 with LastKilledBoss 1 yields 2, and
					// the clamp keeps the result a valid season index.
					int bgIndex = MultiplayerLeaguesManager.Instance.GetSeasonIndex(
						PlayfabManager.Instance.Crowns);

					if (PlayfabManager.Instance.Player.LastKilledBoss + 1 < bgIndex)
					{
						bgIndex = Mathf.Clamp(PlayfabManager.Instance.Player.LastKilledBoss + 1,
							0, MultiplayerLeaguesManager.Instance.Seasons.Count - 1);
					}
					
					Background.InitBG(bgIndex);
				}

				this.IsCampaing = false;
			}
			else if (Settings is CampaignLevelSettings)
			{
				CampaignLevelSettings campaignSettings = Settings as CampaignLevelSettings;
				if (OpponentNameDisplay != null)
				{
					OpponentNameDisplay.SetName(campaignSettings.OpponentName);
				}

				if (CrownsPlayer)
				{
					CrownsPlayer.SetActive(false);
				}

				if (CrownsOpponent)
				{
					CrownsOpponent.SetActive(false);
				}

				if (FlagOpponent)
				{
					FlagOpponent.InitializeFromLevelSettings(campaignSettings);
					FlagOpponent.HideClans();
				}
				
				if (Background)
				{
					Background.InitBG(SoccerCampaignsManager.Instance.GetSeasonIndex(campaignSettings.SeasonID), true);
				}

				this.IsCampaing = true;
			}
			// Both teams must be initialized before either one selects attack targets against the
			// other.
			player1.InitializeTeam(settings.PlayerTeam, this);
			player2.InitializeTeam(settings.OpponentTeam, this);
			player1.SelectAttackTargets(player2, 3);
			TurnControl.SetActive(false);
			SwitchControl.SetActive(false);
			player2.SelectAttackTargets(player1, 0);
			if (WinnerTable)
			{
				WinnerTable.gameObject.SetActive(false);
			}
			// Runs after IsCampaing is set above, because it picks the multiplayer or campaign log
			// from that flag.
			LogOnboardingMatchStarted();
			OnStartBattle.Dispatch();
			FirstRound = true;
			// The turn timer image is visible only in the timed-turn prototype; StartGame shows it
			// again under the same condition.
			if (PrototypeManager.Instance.TurnTimePrototype)
			{
				if (TurnTimer)
				{
					TurnTimer.gameObject.SetActive(true);
				}
			}
			else
			{
				if (TurnTimer)
				{
					TurnTimer.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// The local player wins only when player2 is the eliminated team; any other controller
		/// counts as a defeat.
		/// </summary>
		public void TeamEliminated(LevelTeamController eliminated)
		{
			EndGame(eliminated == player2);
		}

		/// <summary>
		/// Used when turns are not timed: the turn starts only once both teams are ready and the
		/// match is running, and NextTurnStart ignores the call while a Turn is already running.
		/// With TurnTimePrototype on, PrepareState starts turns instead.
		/// </summary>
		public void NextTurnReady()
		{
			if (!PrototypeManager.Instance.TurnTimePrototype && player1.ReadyForNextTurn && player2.ReadyForNextTurn)
			{
				if (_runningGame)
				{
					NextTurnStart();
				}
			}
		}

		/// <summary>
		/// Behaves exactly like a button press, including the click sound and toggling player1's
		/// readiness.
		/// </summary>
		public void TutNextTurn()
		{
			NextTurnPressed();
		}

		/// <summary>
		/// Loads the tutorial prefab from Resources by the configured path and calls StartGame at
		/// once, skipping the faction-bonus intro that StartAnim runs.
		/// </summary>
		public void RunFirstLevelTutorial()
		{
			_tutorialLevelController =
				((GameObject) Instantiate(Resources.Load(TutorialPrefabLocation)))
				.GetComponent<TutorialBaseController>();
			_tutorialLevelController.InitializeTutorial(this);
			FirebaseManager.LogTutorialBegin();
			StartGame();
		}

		public void RunSecondLevelTutorial()
		{
			_tutorialLevelController =
				((GameObject) Instantiate(Resources.Load(Tutorial2PrefabLocation)))
				.GetComponent<TutorialBaseController>();
			_tutorialLevelController.InitializeTutorial(this);
			FirebaseManager.LogTutorialBegin();
			StartGame();
		}
		    
		/// <summary>
		/// The surrender flag makes EndGame skip the campaign revive offer, so the match ends as a
		/// defeat.
		/// </summary>
		public void Surrender()
		{
			EndGame(false, true);
		}
		   
		/// <summary>
		/// In the prototype modes the prepare phase drives the first turn; otherwise nothing starts
		/// a turn until NextTurnReady sees both teams ready.
		/// </summary>
		public void StartGame()
		{
			TurnControl.SetActive(true);
			OnShowTurnControl.Dispatch(true);
			if (PrototypeManager.Instance.TurnTimePrototype || PrototypeManager.Instance.SwitchPremisionPrototype)
			{
				if (PrototypeManager.Instance.TurnTimePrototype && TurnTimer)
				{
					TurnTimer.gameObject.SetActive(true);
				}
				StartCoroutine(PrepareState());
			}

			// A handle still set here is logged and dropped without being stopped, which lets
			// NextTurnStart begin a new Turn.
			if (_turnCorutine != null)
			{
				Debug.LogError("Not clear corutine");
				_turnCorutine = null;
			}
			player2.ActivateAI(false);
			if (AIToggleButton && AIToggleButton.Toggled)
			{
				AIToggleButton.Toggled = false;
			}
			// Set last, but PrepareState started above first waits 0.7 s and keeps looping while
			// the match is not running, so it cannot start a turn early.
			_runningGame = true;
		}

		/// <summary>
		/// Starts the intro chain: player1's bonus here leads to FactionBonusAdded(player1), which
		/// gives player2 its bonus; a report from any other team is ignored.
		/// </summary>
		public void AddFactionBonusReady(LevelTeamController finished)
		{
			if (finished == player1)
			{
				player1.GiveAllCardsRaceBonus();
			}
		}

		public void FactionBonusAdded(LevelTeamController finished)
		{
			if (finished == player1)
			{
				_playerReadyOneAfterAnim = true;
				player2.GiveAllCardsRaceBonus();
				// The opponent's report starts the intro, also when it comes at once from within
				// the call above; checking again here would start the game a second time.
				return;
			}
			else
			{
				_playerReadyTwoAfterAnim = true;
			}

			if (_playerReadyOneAfterAnim && _playerReadyTwoAfterAnim)
			{
				StartCoroutine(StartAnim());
			}
		}

		/// <summary>
		/// Called after a team's slots are redrawn; StartAnim polls the two flags set here.
		/// </summary>
		public void ResortComplete(LevelTeamController finished)
		{
			if (finished == player1)
			{
				_playerReadyOneAfterAnim = true;
			}
			else
			{
				_playerReadyTwoAfterAnim = true;
			}
		}
		
		/// <summary>
		/// Can only hide the blink or leave it as it is, because the object stays active only if it
		/// already was; SetNextTurnButtonInteractable shows it again later when the flag is true.
		/// </summary>
		public void ActivateHighlightNextTurn(bool active)
		{
			_blinkingActive = active;
			
			if (NextTurnBlinking)
			{
				NextTurnBlinking.SetActive(NextTurnBlinking.activeInHierarchy && _blinkingActive);
			}
		}

		/// <summary>
		/// Needs a scene object named StrategyControl with a SwitchControlls component.
		/// AfterSwitchTut is subscribed before the simulated click so the next shown turn control
		/// restarts the tutorial, and the second tutorial is then marked played and saved.
		/// </summary>
		internal void TutorialGameSwitchWindowCallback(WindowReturnData windowReturnData)
		{
			GameObject goToClick = GameObject.Find("StrategyControl");
			SwitchControlls switchControll = goToClick.GetComponent<SwitchControlls>();
			OnShowTurnControl.AddListener(AfterSwitchTut);
			switchControll.Switch12TutClick();
			GlobalData.HintsData.TutorialCompleted(
				new List<string>
				{
					"GameTutorial2Played"
				},
				true);
			GlobalData.HintsData.Save();
		}

		/// <summary>
		/// A one-shot listener: it removes itself on the first true dispatch before restarting the
		/// tutorial controller.
		/// </summary>
		internal void AfterSwitchTut(bool show)
		{
			if (show)
			{
				OnShowTurnControl.RemoveListener(AfterSwitchTut);
				_tutorialLevelController.InitializeTutorial(this);
			}
		}

		internal void EndSwitch(LevelTeamController levelTeamController)
		{
			levelTeamController.SwitchCard = false;
		}

		/// <summary>
		/// If player1 starts a switch while autoplay is on, autoplay is turned off, the player's
		/// readiness is cleared and the turn controls are shown again. OnStartSwitchState(true)
		/// fires only when entering the switch state, not when the second team also starts
		/// switching.
		/// </summary>
		internal void StartSwitch(LevelTeamController levelTeamController)
		{
			levelTeamController.SwitchCard = true;
			if (levelTeamController == player1)
			{
				if (AIToggleButton != null && AIToggleButton.Toggled)
				{
					AIToggleButton.Toggled = false;
					levelTeamController.ReadyForNextTurn = false;
					OnShowTurnControl.Dispatch(true);
				}
				OnPlayerSetSwitching.Dispatch(1);
			}
			else
			{
				OnPlayerSetSwitching.Dispatch(2);
			}

			if (_controlState != TurnState.Switch)
			{
				_controlState = TurnState.Switch;
				OnStartSwitchState.Dispatch(true);
			}
			TunrOnSwitchControl(true);
		}

		internal void RedrawArrows()
		{
			player1.RedrawArrows();
			player2.RedrawArrows();
		}

		/// <summary>
		/// Turns the blink and arrow hint back on only if the NextTurn button can currently be
		/// pressed.
		/// </summary>
		internal void TutorialSkiped()
		{
			if (NextTurn && NextTurn.interactable)
			{
				_blinkingActive = true;
				if (NextTurnBlinking != null)
				{
					NextTurnBlinking.SetActive(true);
				}

				UpdateArrowHint(true);
			}
		}
		
	    /// <summary>
	    /// Listeners are added here and removed in OnDisable, so re-enabling the component does not
	    /// stack duplicate handlers for the removed ones.
	    /// </summary>
	    void OnEnable()
		{
			if (NextTurn)
			{
				NextTurn.onClick.AddListener(NextTurnPressed);
			}
			
			if (AIToggleButton != null)
			{
				AIToggleButton.OnToggleChangedSignal.AddListener(OnAIToggled);
			}

			if (SpeedToggleButton)
			{
				SpeedToggleButton.OnToggleChangedSignal.AddListener(OnSpeedToggled);
			}
		    
		    OnShowTurnControl.AddListener(SetNextTurnButtonInteractable);
	    }
	    	
	    void OnDisable()
	    {        
		    if (NextTurn)
		    {
			    NextTurn.onClick.RemoveListener(NextTurnPressed);
		    }
		    
		    if(AIToggleButton != null)
		    {
			    AIToggleButton.OnToggleChangedSignal.RemoveListener(OnAIToggled);
		    }
			
		    OnShowTurnControl.RemoveListener(SetNextTurnButtonInteractable);
	    }

	    /// <summary>
	    /// Toggles player1's readiness, so a second press cancels the first.
	    /// </summary>
	    private void NextTurnPressed()
	    {
		    SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
		    player1.ReadyForNextTurn = !player1.ReadyForNextTurn;
	    }

	    /// <summary>
	    /// The null check makes repeated calls harmless while a Turn coroutine is running.
	    /// </summary>
	    private void NextTurnStart()
	    {
		    if (_turnCorutine == null)
		    {
		        _turnCorutine = StartCoroutine(Turn());
		    }
	    }

	    /// <summary>
	    /// The loop runs while the match is not running, or while either team is not ready and
	    /// either the time is under PrepareTime or turns are untimed. With PrepareTime 15 and
	    /// TurnTimePrototype on, the turn starts at 15 s even if player1 never pressed ready.
	    /// </summary>
	    private IEnumerator PrepareState()
	    {
		    float time = 0;
		    float switchTime = 0;
		    if (FirstRound && PrototypeManager.Instance.DrawCard)
		    {
			    _controlState = TurnState.Prepare;
		    }
		    else
		    {
			    _controlState = TurnState.PrepareAndWait;
		    }
		    // Waits 0.7 s of scaled time before announcing the prepare phase.
		    yield return new WaitForSeconds(0.7f);
		    _onStartPrepareState.Dispatch();
		    while ((!player1.ReadyForNextTurn || !player2.ReadyForNextTurn)
		               && (time < PrepareTime || !PrototypeManager.Instance.TurnTimePrototype) || !_runningGame)
		    {
			    FirstRound = false;
			    if (TurnStatus)
			    {
				    if (player1.ReadyForNextTurn)
				    {
					    TurnStatus.Term = ReadyTerm.Term;
				    }
				    else
				    {
					    TurnStatus.Term = NextTurnTerm.Term;
				    }
			    }
			    // While any team is still switching inside the budget, the frame ends here before
			    // time advances, so the prepare timer pauses; at SwitchTime 10, five seconds of
			    // switching ticks 0.5.
			    if (_controlState == TurnState.Switch && (player1.SwitchCard || player2.SwitchCard)
			        && switchTime < SwitchTime)
			    {
				    switchTime += Time.deltaTime;
				    OnSwitchTickTimer.Dispatch(switchTime / SwitchTime);
				    yield return null;
				    continue;
			    }
			    // Reached when both teams have finished switching or the budget is spent; both
			    // switch flags are forced off and the turn controls come back.
			    if (_controlState == TurnState.Switch)
			    {
				    player1.SwitchCard = false;
				    player2.SwitchCard = false;
				    TunrOnSwitchControl(false);
				    _controlState = TurnState.Prepare;
				    OnStartSwitchState.Dispatch(false);
			    }
			    // The ask countdown uses the same prepare time; once WaitOnAskTime has passed,
			    // OnSwitchWaitEnd fires and the state drops to Prepare.
			    if (_controlState == TurnState.PrepareAndWait)
			    {
				    if (time < WaitOnAskTime)
				    {
					    OnSwitchTickTimer.Dispatch(time / WaitOnAskTime);
				    }
				    else
				    {
					    _onSwitchWaitEnd.Dispatch();
					    _controlState = TurnState.Prepare;
				    }
			    }
			    if (TurnTimer)
			    {
				    TurnTimer.fillAmount = time / PrepareTime;
			    }

			    time += Time.deltaTime;
			    yield return null;
		    }
		    // Dispatched again on exit, so listeners may receive it a second time in the same
		    // phase.
		    _onSwitchWaitEnd.Dispatch();
		    NextTurnStart();
	    }

	    private IEnumerator Turn()
	    {
		    // Announces the turn and hides the controls before the teams prepare, then waits 0.7 s
		    // before the first attack.
		    _controlState = TurnState.Turn;

		    OnShowTurnControl.Dispatch(false);
		    OnTurnStart.Dispatch();
		    player1.BeforeStartTurn();
		    player2.BeforeStartTurn();
		    
		    yield return new WaitForSeconds(0.7f);
		    // Without initiative priority, attacks run slot by slot (0 to 3) in pairs; with it,
		    // every filled slot of both teams runs in one initiative order.
		    if (!PrototypeManager.Instance.InitiativePriority)
		    {
			    MatchCardController player1Card = null;
			    MatchCardController player2Card = null;
			    
			    // Main cycle for cards attacks
			    for (int i = 0; i < 4; i++)
			    {
				    player1Card = player1.GetActiveCardController(i);
				    player2Card = player2.GetActiveCardController(i);
				    
				    // Temporary card storage
				    MatchCardController first = null;
				    MatchCardController second = null;

				    // Check if there is one card in this loop(0 .. 3), proceed attack iteration.
				    if (player1Card != null || player2Card != null)
				    {
					    // The 0.3 s pause comes between slot pairs, never before slot 0.
					    if (i != 0)
					    {
						    yield return new WaitForSeconds(0.3f);
					    }
				    }
				    else
				    {
					    // Skip this iteration
					    continue;
				    }

				    // Checking which card first
				    if (player1Card != null && player2Card != null)
				    {
					    // Higher initiative attacks first; on a tie, Random.value at or above 0.25
					    // picks player1, so player1 wins about three ties in four.
					    bool player1First = true;
					    if (player1Card.MatchCard.Initiative != player2Card.MatchCard.Initiative)
					    {
						    player1First = player1Card.MatchCard.Initiative > player2Card.MatchCard.Initiative;
					    }
					    else
					    {
						    float randomResult = UnityEngine.Random.value;
						    player1First = randomResult >= 0.25f;
					    }

					    if (player1First)
					    {
						    player1Card.StartTurn(player2);
						    first = player1Card;
						    second = player2Card;
					    }
					    else
					    {
						    player2Card.StartTurn(player1);
						    first = player2Card;
						    second = player1Card;
					    }
				    }
				    else
				    {
					    // With only one card in the slot, second stays null and only that card
					    // attacks.
					    if (player1Card != null)
					    {
						    player1Card.StartTurn(player2);
						    first = player1Card;
					    }

					    if (player2Card != null)
					    {
						    player2Card.StartTurn(player1);
						    first = player2Card;
					    }
				    }
				    
				    // Wait while first card has attack
				    if (first != null)
				    {
					    while (first.RunningTurn)
					    {
						    yield return null;
					    }
				    }
				    
				    // Wait while second card has attack
				    if (second != null && (int)second.LinkedCardID != 0)
				    {
					    // The second card's ID is read only after the first attack has finished,
					    // and a card whose ID is 0 at that point gets no turn.
					    if (second == player1Card)
					    {
						    player1Card.StartTurn(player2);
					    }
					    else
					    {
						    player2Card.StartTurn(player1);
					    }

					    while (second.RunningTurn)
					    {
						    yield return null;
					    }
				    }
			    }
		    }
		    else
		    {
			    // Empty slots and cards with an Undefined ID are removed, and the rest are sorted
			    // by descending initiative; List.Sort is not stable, so equal initiatives run in
			    // an unspecified order.
			    List<LevelTeamSlot> slots = new List<LevelTeamSlot>();
			    slots.AddRange(player1.ActiveCardsSlots);
			    slots.AddRange(player2.ActiveCardsSlots);
			    slots.RemoveAll((LevelTeamSlot slot) =>
			    {
				    return slot.AttachedCard == null || slot.AttachedCard.LinkedCardID == CardID.Undefined;  
			    });
			    
			    slots.Sort(SortSlotByInitiative);
			    
			    for (int i = 0; i < slots.Count; i++)
			    {
				    MatchCardController card = slots[i].AttachedCard as MatchCardController;
				    // Each card attacks the team that does not own its slot.
				    LevelTeamController oponent = slots[i].controller == player1 ? player2 : player1;
				    
				    // The ID is checked again right before each attack, after the earlier attacks
				    // in this loop.
				    if (card != null && (int)card.LinkedCardID != 0)
				    {
					    card.StartTurn(oponent);
					    while (card.RunningTurn)
					    {
						    yield return null;
					    }
				    }
			    }
		    }

		    // Both teams end the turn and re-target before the handle is cleared, so a new turn
		    // can only start once targets are fresh.
		    player1.EndTurn();
		    player2.EndTurn();
		    OnEndTurn.Dispatch();
		    player1.SelectAttackTargets(player2, 0);
		    player2.SelectAttackTargets(player1, 0);

		    // Cleared before the running check, so a match that ended during the turn leaves no
		    // stale handle behind.
		    _turnCorutine = null;
		    if (!_runningGame)
		    {
			    yield break;
		    }

		    // The opponent plans its next turn. player1 either gets the turn controls back, when
		    // the NextTurn button exists and it has no AI brain, or plays by AI.
		    player2.AITurn();

		    if (NextTurn && player1.AIBrain == null)
		    {
			    _onShowTurnControl.Dispatch(true);
		    }
		    else
		    {
			    player1.AITurn();
		    }

		    // Only the switch-permission prototype loops back into a new prepare phase after each
		    // turn.
		    if (PrototypeManager.Instance.SwitchPremisionPrototype)
		    {
			    StartCoroutine(PrepareState());
		    }
	    }

	    /// <summary>
	    /// Slots with no card or no MatchCard sort last; otherwise the comparison is reversed so
	    /// higher initiative comes first, e.g. A=3 and B=7 gives 7.CompareTo(3)=1, placing B before
	    /// A.
	    /// </summary>
	    private int SortSlotByInitiative(LevelTeamSlot slotA, LevelTeamSlot slotB)
	    {
		    if (slotA.AttachedCard == null || slotA.AttachedCard.MatchCard == null)
		    {
			    if (slotB.AttachedCard != null && slotB.AttachedCard.MatchCard != null)
			    {
				    return 1;
			    }
			    else
			    {
				    return 0;
			    }
		    }
		    else if(slotB.AttachedCard == null || slotB.AttachedCard.MatchCard == null) 
		    {
			    return -1;
		    }
		    
		    int comparisionResult =  slotB.AttachedCard.MatchCard.Initiative.CompareTo(slotA.AttachedCard.MatchCard.Initiative);
		    
		    return comparisionResult;
	    }

		public void ClearCardsFromBattleField()
		{
			player1.ClearDeck();
			player2.ClearDeck();
		}

		/// <summary>
		/// The running check makes only the first end of a match count. A running Turn is stopped
		/// so no attacks continue. Campaign losses that are not surrenders get a revive offer after
		/// 0.5 s; every other ending goes to the result screen after 1 s.
		/// </summary>
		void EndGame(bool playerWon, bool surrender = false)
		{
			if (!_runningGame)
			{
				return;
			}
			if (_turnCorutine != null)
			{
				StopCoroutine(_turnCorutine);
				_turnCorutine = null;
			}

			if (AIToggleButton)
			{
				AIToggleButton.Toggled = false;
			}
			player1.ReadyForNextTurn = false;
			_runningGame = false;
			if (IsCampaing && !playerWon && !surrender)
			{
				StartCoroutine(ShowReviveDelay(0.5f));
			}
			else
			{
				StartCoroutine(ShowEndGameDelay(playerWon, 1f));
			}
		}

		IEnumerator ShowReviveDelay(float time)
		{
			yield return new WaitForSeconds(time);
			WindowManager.Instance.OpenWindowOnRoot(WindowID.ReviveOffer, reviveInfo, OnCloseRevive);
		}

		/// <summary>
		/// Any result other than an accepted revive ends the match as a defeat. On a revive, one
		/// card is drawn at random from the configured player team (Random.Range with an int upper
		/// bound excludes it, so length 5 yields 0 to 4). Both teams then end the turn and the
		/// match resumes with player1 already ready.
		/// </summary>
		void OnCloseRevive(WindowReturnData windowReturnData)
		{
			if (windowReturnData.Result is Windows.ReviveOfferWindowController.ReviveOfferInfo)
			{
				Windows.ReviveOfferWindowController.ReviveOfferInfo info =
					(Windows.ReviveOfferWindowController.ReviveOfferInfo) windowReturnData.Result;
				if (info.Result == Windows.ReviveOfferWindowController.ReviveOfferResult.Revived)
				{
					reviveInfo = info;
					int RandomIndex = UnityEngine.Random.Range(0, Settings.PlayerTeam.Length);
					player1.AddNewCardToStack(Settings.PlayerTeam[RandomIndex], true);
					OnShowTurnControl.Dispatch(true);
					player1.ReadyForNextTurn = true;
					_runningGame = true;
					player1.EndTurn();
					player2.EndTurn();
					if (PrototypeManager.Instance.SwitchPremisionPrototype)
					{
						StartCoroutine(PrepareState());
					}

					if (_runningGame) player2.AITurn();
					return;
				}
			}
			
			StartCoroutine(ShowEndGameDelay(false, 1f));
		}

		/// <summary>
		/// Switch controls are hidden and the field is cleared before OnEndBattle, and the
		/// after-level window is scheduled 3 s out; BattleResult is set in the meantime, so the
		/// window, which receives this manager, can read it.
		/// </summary>
		void ProceedEndGame(bool playerWon)
		{
			TunrOnSwitchControl(false);
			ClearCardsFromBattleField();
			OnEndBattle.Dispatch(playerWon);
			OnShowTurnControl.Dispatch(false);

			StartCoroutine(ShowWindowDelay(3f));

			if (playerWon)
			{
				SoundManager.Play(SoundModel.Instance.MatchWon);
				
				if (WinnerTable)
				{
					WinnerTable.ActivateBlueTable();
					WinnerTable.gameObject.SetActive(true);
				}
				OnGameFinished(Result.Victory);
				Fireworks.CreateFireworks(true);
				SendMatchResult(true);
				UpdateStatistics(playerWon);
				CommitSkullsToSkullChest();
			}
			else
			{
				SoundManager.Play(SoundModel.Instance.MatchLost);
				if (WinnerTable)
				{
					WinnerTable.ActivateRedTable();
					WinnerTable.gameObject.SetActive(true);
				}
				OnGameFinished(Result.Defeat);
				SendMatchResult(false);
				UpdateStatistics(playerWon);
				CommitSkullsToSkullChest();
			}
		}

		/// <summary>
		/// Any settings that are not campaign settings count as multiplayer here.
		/// </summary>
		private void UpdateStatistics(bool playerWon)
		{
			if (Settings is CampaignLevelSettings)
			{
				GlobalData.StatsData.MatchesPlayedCampaign++;
				if (playerWon)
				{
					GlobalData.StatsData.MatchesWonCampaign++;
				}
				else
				{
					GlobalData.StatsData.MatchesLostCampaign++;
				}
			}
			else
			{
				GlobalData.StatsData.MatchesPlayedMultiplayer++;
				if (playerWon)
				{
					GlobalData.StatsData.MatchesWonMultiplayer++;
				}
				else
				{
					GlobalData.StatsData.MatchesLostMultiplayer++;
				}

				FirebaseManager.LogMatchesPlayed(GlobalData.StatsData.MatchesPlayedMultiplayer, playerWon, 0);
			}

			FirebaseManager.LogTotalMatchesPlayed(GlobalData.StatsData.MatchesPlayedTotal);
		}

		/// <summary>
		/// The opponent's lost cards are passed before the player's. A boss opponent's PlayfabID
		/// goes through Convert.ToInt32, which throws on a non-numeric string; other opponent types
		/// send nothing.
		/// </summary>
		void SendMatchResult(bool bWon)
		{
			if (Settings is MultiplayerLevelSettings)
			{
				switch (MultiplayerData.CurrentOpponent.Type)
				{
					case OpponentType.Player:
						PlayfabManager.Instance.OnMultiplayerMatchCompleted(player2.NumLostCards(),
							player1.NumLostCards(), bWon, false, IsTournament);
						break;
					case OpponentType.Boss:
						PlayfabManager.Instance.OnMultiplayerBossMatchCompleted(player2.NumLostCards(),
							player1.NumLostCards(), bWon, Convert.ToInt32(MultiplayerData.CurrentOpponent.PlayfabID));
						break;
				}
			}
			else if (Settings is CampaignLevelSettings)
			{
				// The campaign result needs both the match's index within its season and its level
				// number, looked up through the season.
				CampaignLevelSettings levelSettings = (CampaignLevelSettings) Settings;
				ASeason season = SoccerCampaignsManager.Instance.GetSeason(levelSettings.SeasonID);
				ASeasonMatch match = season.GetSeasonMatch(levelSettings.MatchID);
				PlayfabManager.Instance.OnMatchFinished(levelSettings.SeasonID, season.GetCampaignMatchIndex(levelSettings.MatchID), match.LevelNumber,
					player2.NumLostCards(), player1.NumLostCards(), bWon, SoccerCampaignsManager.Instance.CurrentDifficulty);
			}
		}
		
		private void OnSpeedToggled(ToggleButton button)
		{
			SpeedUp(button.Toggled);
		}

		/// <summary>
		/// Time.timeScale is global, so the change affects every scaled timer, including
		/// PrepareState's countdowns and the WaitForSeconds pauses in Turn.
		/// </summary>
		private void SpeedUp(bool speedUp)
		{
			if (speedUp)
			{
				Time.timeScale = SpeedOnSpeedUp;
			}
			else
			{
				Time.timeScale = 1f;
			}
		}

		/// <summary>
		/// Switching autoplay on also hides the turn controls; when ShowSpeedUp is set, the speed
		/// button is shown only while autoplay is on.
		/// </summary>
		private void OnAIToggled(ToggleButton button)
		{
			if (button.Toggled)
			{
				player1.ActivateAI(true);
				OnShowTurnControl.Dispatch(false);
			}
			else
			{
				player1.DeactivateAI();
			}

			if (ShowSpeedUp)
			{
				ShowSpeedUpButton(button.Toggled);
			}
		}

		/// <summary>
		/// The speed button and the NextTurn button are never shown together; hiding the speed
		/// button resets timeScale to 1, and showing it re-applies the toggle's current state.
		/// </summary>
		private void ShowSpeedUpButton(bool show)
		{
			if (SpeedToggleButton)
			{
				SpeedToggleButton.gameObject.SetActive(show);
				if (NextTurn != null)
				{
					NextTurn.gameObject.SetActive(!show);
				}

				SpeedUp(show && SpeedToggleButton.Toggled);
			}
		}
		
		/// <summary>
		/// True shows the switch UI in place of the turn UI and hides player1's arrows; false
		/// reverses both.
		/// </summary>
		private void TunrOnSwitchControl(bool interactable)
		{
			if (TurnControl)
			{
				TurnControl.gameObject.SetActive(!interactable);
			}
			if (SwitchControl)
			{
				SwitchControl.gameObject.SetActive(interactable);
			}

			if (interactable)
			{
				player1.HideArrows();
			}
			else
			{
				player1.ShowArrows();
			}
		}

		/// <summary>
		/// Registered in OnEnable as the OnShowTurnControl listener; a disabled button also dims
		/// its label to half alpha.
		/// </summary>
		private void SetNextTurnButtonInteractable(bool interactable)
		{
			if (NextTurn != null)
			{
				NextTurn.interactable = interactable;
				UpdateArrowHint(interactable);
			}

			if (NextTurnBlinking != null)
			{
				NextTurnBlinking.SetActive(interactable && _blinkingActive);
			}
			
			if (NextTurnText != null)
			{
				var color = NextTurnText.color;
				color.a = interactable ? 1f : 0.5f;
				NextTurnText.color = color;
			}
		}

		/// <summary>
		/// The hint is available only after all game tutorials and while fewer than 10 matches have
		/// been played in total (9 shows it, 10 does not). Showing it also re-enables blinking; an
		/// inactive hint that is unavailable is left alone.
		/// </summary>
		void UpdateArrowHint(bool interactable)
		{
			if (ArrowHint)
			{
				bool isArrowHintAvailable = GlobalData.HintsData.AllGameTutorialPlayed && GlobalData.StatsData.MatchesPlayedTotal < 10;

				if (isArrowHintAvailable && interactable && !ArrowHint.activeInHierarchy)
				{
					_blinkingActive = true;
					ArrowHint.SetActive(true);
				}
				else if (ArrowHint.activeInHierarchy)
				{
					ArrowHint.SetActive(interactable && isArrowHintAvailable);
				}
			}

		}
		
		private void OnGameFinished(Result result)
		{
			BattleResult = result;
		}

		private IEnumerator ShowEndGameDelay(bool playerwon, float time)
		{
			yield return new WaitForSeconds(time);
			ProceedEndGame(playerwon);
		}
		
		private IEnumerator ShowWindowDelay(float time)
		{
			if (WinnerTable)
			{
				WinnerTable.gameObject.SetActive(true);
			}
			yield return new WaitForSeconds(time);
			ShowAfterlevelWindow();
		}

		/// <summary>
		/// Settings of any other type open no after-level window.
		/// </summary>
		private void ShowAfterlevelWindow()
		{
			if (Settings is MultiplayerLevelSettings)
			{
				WindowMgr.OpenWindowOnRoot(WindowID.AfterLevel, this);
			}
			else if(Settings is CampaignLevelSettings)
			{
				WindowMgr.OpenWindowOnRoot(WindowID.AfterLevelCampaign, this);
			}
		}

		/// <summary>
		/// The flags are cleared first so earlier bonus reports do not count. player2 is redrawn
		/// and awaited before player1, so the two redraws run one after another before StartGame.
		/// </summary>
		private IEnumerator StartAnim()
		{
			_playerReadyOneAfterAnim = false;
			_playerReadyTwoAfterAnim = false;
			
			player1.ShowArrows();
			player2.RedrawSlotByDefensePriority(true);
			while (!_playerReadyTwoAfterAnim)
			{
				yield return null;
			}
			player1.RedrawSlotByDefensePriority(true);

			while (!_playerReadyOneAfterAnim)
			{
				yield return null;
			}
			
			StartGame();
		}
		
		/// <summary>
		/// Tutorial-progress events cover the first five multiplayer wins (0 to 4). The onboarding
		/// count is played plus one, so with two matches played it logs match 3.
		/// </summary>
		private void LogOnboardingMatchStarted()
		{
			if (GlobalData.StatsData.MatchesWonMultiplayer < 5 && !IsCampaing)
			{
				switch (GlobalData.StatsData.MatchesWonMultiplayer)
				{
					case 0:
						FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._0_01_Match1Started);
						break;
					case 1:
						FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._2_01_Match2Started);
						break;
					case 2:
						FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._3_01_Match3Started);
						break;
					case 3:
						FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._4_01_Match4Started);
						break;
					case 4:
						FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._5_01_Match5Started);
						break;
				}
			}

			if (!IsCampaing)
			{
				FirebaseManager.LogOnboardingMatchState(GlobalData.StatsData.MatchesPlayedMultiplayer + 1, "Begin", "MP");
			}
			else
			{
				FirebaseManager.LogOnboardingMatchState(GlobalData.StatsData.MatchesPlayedCampaign + 1, "Begin", "Cmp");
			}
		}

		/// <summary>
		/// Picks the won or lost event by the current multiplayer win count, using the same 0 to 4
		/// range as the start log.
		/// </summary>
		private void LogOnboardingMatchFinished()
		{
			if (GlobalData.StatsData.MatchesWonMultiplayer < 5 && !IsCampaing)
			{
				if (BattleResult == Result.Victory)
				{
					switch (GlobalData.StatsData.MatchesWonMultiplayer)
					{
						case 0:
							FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._0_05_Match1Won);
							break;
						case 1:
							FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._2_02_Match2Won);
							break;
						case 2:
							FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._3_02_Match3Won);
							break;
						case 3:
							FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._4_02_Match4Won);
							break;
						case 4:
							FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._5_02_Match5Won);
							break;
					}
				}
				else
				{
					switch (GlobalData.StatsData.MatchesWonMultiplayer)
					{
						case 0:
							FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._mistake_1_01_Match1Lost);
							break;
						case 1:
							FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._mistake_2_01_Match2Lost);
							break;
						case 2:
							FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._mistake_3_01_Match3Lost);
							break;
						case 3:
							FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._mistake_4_01_Match4Lost);
							break;
						case 4:
							FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._mistake_5_01_Match5Lost);
							break;
					}					
				}
			}

			if (!IsCampaing)
			{
				FirebaseManager.LogOnboardingMatchState(GlobalData.StatsData.MatchesPlayedMultiplayer + 1, "Finished", "MP");
			}
			else
			{
				FirebaseManager.LogOnboardingMatchState(GlobalData.StatsData.MatchesPlayedCampaign + 1, "Finished", "Cmp");
			}
		}
		
		private void CommitSkullsToSkullChest()
		{		
			// Skulls are added only when the SkullChest timer is missing, has no positive expiry,
			// or has expired.
			TimerInfoSO info = TimerManager.Instance.tm.GetTimerInfo("SkullChest");
			
			if (info == null || info.ExpireTicks <= 0 || info.IsExpired)
			{
				// Counts the opponent cards that are neither active nor in the stack, clamped to
				// 0..8; 10 team cards with 2 active and 3 stacked add 5.
				GlobalData.StatsData.ChestSkullsAdded =
					Mathf.Clamp(player2.numOfTeamCards - (player2.NumActiveCards() + player2.NumStackCards()), 0, 8);
				GlobalData.StatsData.ChestSkulls += GlobalData.StatsData.ChestSkullsAdded;
				GlobalData.StatsDS.Save();
			}
		}
	}
}
