/*
 * Chooses which of three chest tutorial steps to open on the TutorialMain window, based on flags
 * in GlobalData.HintsData. The controller passed to InitializeTutorial is stored and cast for each
 * step: steps one and three expect a MainScreenController, and step two expects a
 * BriefcaseSpeedupWindowController. Each step focuses one UI object and passes a window callback
 * taken from that controller. A null reference, a bad cast or an unclaimable chest marks all
 * tutorials played and logs a crash progress event.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Data;
using Assets.Scripts.Screens.MainScreen;
using Assets.Scripts.Timers;
using Assets.Scripts.Utils.Firebase;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Windows.Tutorial
{
    public class TutorialChestController : MonoBehaviour
    {
        /// <summary>
        /// Set only by InitializeTutorial. If it is unset or of the wrong type for the chosen step,
        /// the call ends in the NullReferenceException or InvalidCastException handler.
        /// </summary>
        private UnityEngine.Object _parentController;

        public TutorialTask ChestTutorial1;
        public TutorialTask ChestTutorial2;
        public TutorialTask ChestTutorial3;

        /// <summary>
        /// Thrown when the chest is not in the state step three must point at. It is handled like
        /// the runtime exceptions below.
        /// </summary>
        public class ChestTutorialException : Exception
        {
            public ChestTutorialException(string message) : base(message)
            {
            }
        }

        void Start()
        {

        }

        void Update()
        {

        }

        public void InitializeTutorial(UnityEngine.Object parentController)
        {
            _parentController = parentController;
            CallTutorialList();
        }

        /// <summary>
        /// At most one step opens per call, checked in order. A step runs only when its
        /// TutorialTask is assigned and its played flag is false. Step three also needs step two's
        /// flag set. For example, flags false, false, false open step one, and true, true, false
        /// open step three.
        /// </summary>
        public void CallTutorialList()
        {
            try
            {
                if (ChestTutorial1 != null && !GlobalData.HintsData.ChestTutorial1Played)
                {
                    var parent = (MainScreenController) _parentController;
                    LinkedChestTimer timer = parent.GetTutorialChestSlot();
                    FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._1_01_TutChestShow);
                    var focusButton = new List<GameObject> { timer.OpenButton.gameObject };
                    WindowManager.Instance.OpenWindowOnRoot(
                        WindowID.TutorialMain,
                        new TutorialContext(ChestTutorial1, TutorialMainWindow.GetObjectTransforms(focusButton), parent, BottomGradient: true),
                        parent.TutorialChestBtnWindowCallback
                    );
                }
                else if (ChestTutorial2 != null && !GlobalData.HintsData.ChestTutorial2Played)
                {
                    FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._1_02_TutChestWaitOrSpeedUp);
                    var parent = (BriefcaseSpeedupWindowController) _parentController;
                    var focusButton = new List<GameObject> { parent.TimerDisplay.gameObject };
                    WindowManager.Instance.OpenWindowOnRoot(
                        WindowID.TutorialMain,
                        new TutorialContext(ChestTutorial2, TutorialMainWindow.GetObjectTransforms(focusButton), parent, BottomGradient: true),
                        parent.TutorialChestBtnWindowCallback
                    );
                }
                else if (GlobalData.HintsData.ChestTutorial2Played && ChestTutorial3 != null && !GlobalData.HintsData.ChestTutorial3Played)
                {
                    var parent = (MainScreenController) _parentController;
                    LinkedChestTimer timer = parent.GetTutorialChestSlot();
                    // Step three focuses the claim button, so a hidden claim button aborts with
                    // the exception instead of highlighting an inactive object.
                    if (!timer.ClaimButton.gameObject.activeSelf)
                        throw new ChestTutorialException("Expected tutorial chest to be claimable");
                    var focusButton = new List<GameObject> { timer.ClaimButton.gameObject };
                    WindowManager.Instance.OpenWindowOnRoot(
                        WindowID.TutorialMain,
                        new TutorialContext(ChestTutorial3, TutorialMainWindow.GetObjectTransforms(focusButton), parent, BottomGradient: true, Colored: timer),
                        parent.TutorialChestDoneBtnWindowCallback
                    );
                }
            }
            catch (NullReferenceException e)
            {
                // Only these three exception types are handled here. Any other exception
                // propagates to the caller of CallTutorialList.
                HandleException(e, nameof(NullReferenceException));
            }
            catch (InvalidCastException e)
            {
                HandleException(e, nameof(InvalidCastException));
            }
            catch (ChestTutorialException e)
            {
                HandleException(e, nameof(ChestTutorialException));
            }

        }

        private void HandleException(Exception e, string type)
        {
            Debug.LogError($"Could not initialize chest tutorial, skipping all tutorials: {type}: {e.Message}{Environment.NewLine}{e.StackTrace}");
            // Recovery gives up on every tutorial, not only the chest steps, and then reports the
            // failure as its own progress event.
            GlobalData.HintsData.SetAllTutorialsPlayed();
            FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart.TutCrashedChest);
        }
    }
}
