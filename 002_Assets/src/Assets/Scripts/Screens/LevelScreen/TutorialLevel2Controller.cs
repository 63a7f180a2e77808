/*
 * Runs two in-match tutorial tasks only when the player has exactly one multiplayer win.
 * InitializeTutorial, given the match, hooks end-of-turn and end-of-battle listeners once, then
 * CallTutorialList opens the first unplayed task in a tutorial window. The second task opens from
 * the end-turn listener once the first is recorded. For the first task, a step callback shows a
 * shadow, spawns a drag arrow from a player card to the opponent's Mage, and unlocks the next-turn
 * button once the player retargets onto the Mage.
 */
using System.Collections.Generic;
using Assets.Scripts.Data;
using Assets.Scripts.Localization;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Windows.Tutorial;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.LevelScreen
{
    public class TutorialLevel2Controller : TutorialBaseController
    {

        #region Exports

        public GameObject DragAnimation;
        public TutorialLocalization TutorialLocalization;
        public Button Continue;
        public TutorialTask GameTutorial1;
        public TutorialTask GameTutorial2;

        #endregion

        #region Privates

        private Object _parentController;
        private GameObject _activeBubble1;
        private GameObject _activeBubble2;

        private bool _tutorialStarted, _wasSetup;

        private MatchManager _manager;
        private TutorialMainWindow _tutorialController;

        #endregion

        #region Tutorial targets

        private readonly List<Button> _buttonsArray = new List<Button>();

        private Assets.Scripts.Graphic.LeveledCards.MatchStatsCard _target;
        private GameObject _animation;
        private BaseCardController playerCard0;
        private BaseCardController playerCard1;
        private BaseCardController opponentCard0;

        /// <summary>
        /// True only at exactly one multiplayer win, so with 0 or 2 or more wins both
        /// CallTutorialList and the end-turn check return without opening anything.
        /// </summary>
        public override bool IsReadyToStart()
        {
            return GlobalData.StatsData.MatchesWonMultiplayer == 1;
        }

        #endregion

        #region Methods

        // Called from MatchManager
        public override void InitializeTutorial(Object parentController)
        {
            _parentController = parentController;

            // _wasSetup stops listeners from being added twice in one battle, and EndBattle clears
            // it. If no MatchManager was ever set up, _manager stays null and the dereference in
            // CallTutorialList lands in its NullReferenceException handler.
            if (!_wasSetup && _parentController is MatchManager)
                SetUp((MatchManager) _parentController);

            CallTutorialList();
        }

        public override void CallTutorialList()
        {
            // Only these three exception types are caught below, and each one abandons all
            // tutorials through HandleException; any other exception type propagates to the
            // caller.
            try
            {
                if (!IsReadyToStart())
                    return;


                // Task 1 runs while GameTutorial4Played is unset, otherwise task 2 runs while
                // GameTutorial5Played is unset; once both flags are set nothing opens.
                if (GameTutorial1 != null && !GlobalData.HintsData.GameTutorial4Played)
                {
                    _manager.PauseButton.gameObject.SetActive(false);
                    _manager.ActivateHighlightNextTurn(false);

                    // Throws GameTutorialException when the Mage is missing or out of slots 0 and
                    // 1, which aborts here before any window opens.
                    GetCards();

                    // Order matters: index 1 is the opponent Mage, 2 the card to drag, and 4 the
                    // next-turn button, which step 4 of DragTutorialsSteps highlights; 0 and 3 are
                    // null.
                    var objectsArray = new List<GameObject>
                    {
                        null,
                        opponentCard0.gameObject,
                        playerCard1.gameObject,
                        null,
                        _manager.NextTurn.gameObject
                    } as List<GameObject>;


                    //Open Task1 tutorial
                    var data = Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.TutorialMain,
                           new TutorialContext(GameTutorial1, TutorialMainWindow.GetObjectTransforms(objectsArray), _parentController,
                               true, false, DragTutorialsSteps), CompleteTutorialCallBack);

                    // Stored so the step callback and ChangeTarget can reach the running task's
                    // shadow, blocking and continue calls.
                    _tutorialController = data.WindowController as TutorialMainWindow;
                }
                else if (GameTutorial2 != null && !GlobalData.HintsData.GameTutorial5Played)
                {
                    var match = (MatchManager)_parentController;
                    _manager.ActivateHighlightNextTurn(false);

                    // Task 2 passes no step callback, and its window controller is not stored.
                    var objectsArray = new List<GameObject>
                    {
                        null,
                        _manager.NextTurn.gameObject
                    } as List<GameObject>;

                    //Open Task2 tutorial
                    Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.TutorialMain, 
                        new TutorialContext(GameTutorial2, TutorialMainWindow.GetObjectTransforms(objectsArray), _parentController, true, false), CompleteTutorialCallBack);
                }
                
            }
            catch (System.NullReferenceException e)
            {
                HandleException(e, "NullReferenceException");
            } catch (System.InvalidCastException e)
            {
                HandleException(e, "InvalidCastException");
            }
            catch (GameTutorialException e)
            {
                HandleException(e, "GameTutorialException");
            }
        }

        private void GetCards()
        {
            int indexMage = -1;
            // indexMage receives the Mage's position from the lookup; the -1 is only its starting
            // value.
            opponentCard0 = _manager.player2.GetCardByCardID(CardID.Mage_0, out indexMage);
            if (opponentCard0 == null)
                throw new GameTutorialException("Not found Mage on oponent side");

            // Maps the first two player slots so that playerCard1 is the card dragged onto the
            // Mage. With the Mage at index 0 that is slot 1; at index 1 it is slot 0. Any other
            // index, for example 2, aborts the tutorial.
            switch (indexMage)
            {
                case 0: // Mage first
                    playerCard0 = _manager.player1.ActiveCardsSlots[0].AttachedCard;
                    playerCard1 = _manager.player1.ActiveCardsSlots[1].AttachedCard;
                    break;
                case 1: // Drag enemy is first
                    playerCard0 = _manager.player1.ActiveCardsSlots[1].AttachedCard;
                    playerCard1 = _manager.player1.ActiveCardsSlots[0].AttachedCard;
                    break;
                default:
                    throw new GameTutorialException("Mage is on position: " + indexMage);
            }
        }

        private void SetUp(MatchManager manager)
        {
            // Subscribes once per battle; EndBattle removes both listeners and clears _manager and
            // the flag so a later match can set up again.
            _wasSetup = true;
            _manager = manager;

            _manager.OnEndTurn.AddListener(TutorialEndTurnCheck);

            _manager.OnEndBattle.AddListener(EndBattle);
        }

        private void EndBattle(bool obj)
        {
            // After the first call has cleared _manager, repeated end-of-battle calls do nothing.
            if (_manager != null)
            {
                _wasSetup = false;
                _manager.OnEndTurn.RemoveListener(TutorialEndTurnCheck);
                _manager.OnEndBattle.RemoveListener(EndBattle);
                _manager = null;
            }
        }

        private void TutorialEndTurnCheck()
        {
            if (!IsReadyToStart())
                return;

            //Start second Task tutorial
            if (GlobalData.HintsData.GameTutorial4Played && !GlobalData.HintsData.GameTutorial5Played) CallTutorialList();
        }

        private void CompleteTutorialCallBack(WindowReturnData data)
        {
            // Advances the turn, then marks whichever task was running: the first unset of the two
            // flags, in the same order CallTutorialList checks them.
            _manager.TutNextTurn();
            if (!GlobalData.HintsData.GameTutorial4Played)
            {
                GlobalData.HintsData.TutorialCompleted(new List<string> { "GameTutorial4Played" }, true);
            }else if (!GlobalData.HintsData.GameTutorial5Played)
            {
                GlobalData.HintsData.TutorialCompleted(new List<string> { "GameTutorial5Played" }, true);
            }
        }

        private void DragTutorialsSteps(int steps)
        {
            // Steps with no case, such as 0, 2 or 5, need no action here.
            switch (steps)
            {
                case 1:
                    //Show Shadow by enemy Mage
                    _tutorialController.CurrentTask.ShowShadow(true);
                    break;
                case 3:
                    //Hide Shadow by enemy Mage and set drag animation
                    _tutorialController.CurrentTask.ShowShadow(false);
                    SpawnDragAnimation();
                    break;
                case 4:
                    //Highlight next turn button
                    _manager.ActivateHighlightNextTurn(true);
                    break;
            }
        }

        private void SpawnDragAnimation()
        {
            // The arrow prefab must carry a Canvas; otherwise GetComponent returns null and the
            // next line throws.
            _animation = Instantiate(DragAnimation, _manager.Background.transform.parent);
            _animation.GetComponent<Canvas>().overrideSorting = true;//local canvas

            var drag = _animation.GetComponent<DragTutorialArrowController>();

            // The next-turn button stays locked until ChangeTarget sees the player aim at the
            // Mage.
            _manager.NextTurn.interactable = false;

            if (drag)
            {
                // _target is the Mage's stats card, which ChangeTarget compares each new target
                // against.
                _target = opponentCard0.MatchCard;

                playerCard1.MatchCard.SignalChangeTarget.AddListener(ChangeTarget);

                //get position from card on which animations will use
                var from = playerCard1.transform.position;
                var to = opponentCard0.transform.position;

                //get graphic raycaster and disable during animation
                var ray = playerCard0.GetComponent<GraphicRaycaster>();
                // Keeps the other player card from being picked during the drag. It is re-enabled
                // on a correct retarget, or when that card's view despawns its components.
                ray.enabled = false;
                //enable raycast after animation
                playerCard0.View.SignalDespawnComponents.AddOnce(() => ray.enabled = true);

                
                drag.SetupDrag(from, to);
                
                if (_tutorialController != null)
                {
                    // Lifts blocking so the player can drag the card; ChangeTarget restores it.
                    _tutorialController.ActivateBlocking(false);
                }
            }
        }

        private void ChangeTarget(Assets.Scripts.Graphic.LeveledCards.MatchStatsCard newTarget)
        {
            // Only a retarget onto the Mage counts; any other target leaves the button locked and
            // the arrow in place.
            if (newTarget == _target)
            {
                playerCard0.GetComponent<GraphicRaycaster>().enabled = true;
                _manager.NextTurn.interactable = true;
                if (_animation != null)
                    Destroy(_animation);
                if (_tutorialController != null)
                {
                    _tutorialController.ActivateBlocking(true);
                    _tutorialController.CurrentTask.ContinueInTutorial();
                }
            }
        }

        /// <summary>
        /// This controller reacts to no tutorial events, so every call is ignored.
        /// </summary>
        public override void CallTutorialEvent(string eventName, object data = null)
        {
        }

        #endregion
    }
}
