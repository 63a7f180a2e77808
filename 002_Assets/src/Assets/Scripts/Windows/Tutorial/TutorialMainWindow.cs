/*
 * Runs the on-screen tutorial overlay for one TutorialTask. When the window opens,
 * PrepareToOpenWindow unpacks a TutorialContext, gives the task its target transforms and
 * initializes it with this window. The task then reads the window's hole, arrow, shading images,
 * guide text and continue button, and drives the steps. On each advance the task calls back
 * NextStep and MoveHoleAnim, and the move coroutine calls the task's MoveHoleAnimDone once the
 * hole arrives. Skipping logs analytics, marks every tutorial played and closes the window. Static
 * helpers turn GameObjects into transforms and test the campaign's latest season and match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.Scripts.Data;
using Assets.Scripts.Objects;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Utils.Firebase;
using DG.Tweening;
using I2.Loc;
using DorlaVia.View.Window;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace Assets.Scripts.Windows.Tutorial
{
    /// <summary>
    /// TutorialMainWindow is a tutorial window to display tutorials.
    /// </summary>
    public class TutorialMainWindow : Extensions.WindowControllerExtended
    {
        public TutorialArrowController TutorialArrow;
        public GameObject TutorialHole;
        public RectTransform CanvasRT;
        public GameObject TutorialGuide;
        public RawImage dispBackground;
        public GameObject TutorialBackground;
        public Animator GuidAnim;
        public Image bck1;
        public Image bck2;
        public Image bck3;        
        public Image bck4;
        public Image pointingbck;
        public GameObject newpointingbck;
        public Localize GuideText;
        public bool ResetGuidAnimPerStep = true;
        public TutorialTask CurrentTask;
        public Button SkipButton;
        public float MoveSpeed = 20f;
        public Button Continue;

        public override void PrepareToOpenWindow(object context)
        {
            // Re-read from the parent on every open, replacing any inspector value; it must be set
            // before Initialize below, because the task copies CanvasRT there.
            CanvasRT = transform.parent.GetComponent<RectTransform>();
            // With no context nothing is initialized, and CurrentTask keeps whatever task an
            // earlier opening left in it.
            if (context != null)
            {
                // This is a direct cast, so a context of any other type throws
                // InvalidCastException.
                var tcontext = (TutorialContext)context;
                CurrentTask = tcontext.Task;
                // Targets are bound before Initialize, because Initialize computes the first
                // pointer position from the first setup's PointerPosition.
                CurrentTask.FillTutorialSetups(tcontext.ObjectsPositions);
                CurrentTask.Initialize(this, tcontext.Controller, tcontext.ReactOnClick, tcontext.Shadow, tcontext.NextStepAction);
            }
        }
        protected override void ShowWindow()
        {
            base.ShowWindow();
            // The handler is added on show and removed on hide, so opening the window again and
            // again does not stack skip handlers on the button.
            SkipButton.onClick.AddListener(OnSkipTutorialClicked);
        }

        protected override void HideWindow()
        {
            base.HideWindow();
            SkipButton.onClick.RemoveListener(OnSkipTutorialClicked);
        }

        public void OnSkipTutorialClicked()
        {
            FirebaseManager.LogTutorialComplete();
            FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart.Skip);
            GlobalData.HintsData.SetAllTutorialsPlayed();            
            SendGameEvent("SkipTutorial", null);
            // The opened window's OnClosed callback is cleared before CloseWindow, so a skip
            // closes the window without the callback that was set for its closing.
            GetOpenedWindowDetail().OnClosed = null;
            WindowManager.Instance.CloseWindow(WindowID.TutorialMain);
        }


        /// <summary>
        /// The task calls this on each advance that does not finish the tutorial. It only fires the
        /// guide animator's Reset trigger, and only when an animator is assigned and
        /// ResetGuidAnimPerStep is on.
        /// </summary>
        public void NextStep(int step)
        {
            if (GuidAnim != null && ResetGuidAnimPerStep)
            {
                GuidAnim.SetTrigger("Reset");
            }
        }

        /// <summary>
        /// Keeps the output aligned index for index with the input: a null GameObject yields a null
        /// entry, and FillTutorialSetups gives that entry to the matching step, which then uses the
        /// void position. Example: [A, null, B] gives [A.transform, null, B.transform].
        /// </summary>
        public static List<Transform> GetObjectTransforms(List<GameObject> gameObjects)
        {
            var ret = new List<Transform>();
            for (var i = 0; i < gameObjects.Count; i++)
            {
                if (gameObjects[i] != null)
                {
                    ret.Add(gameObjects[i].transform);
                }
                else
                {
                    ret.Add(null);
                }
            }
            return ret;
        }

        /// <summary>
        /// Compares the campaign manager's latest season and match ID strings with the string forms
        /// of the given IDs; it returns true only when both match.
        /// </summary>
        public static bool IsTimeToStart(SeasonIDs.ID seasonId, CampaignMatchIDs.ID matchId)
        {
            if (SoccerCampaignsManager.Instance.LatestSeasonID == SeasonIDs.ToString(seasonId) &&
                SoccerCampaignsManager.Instance.LatestMatchID == CampaignMatchIDs.ToString(matchId))
            {
                return true;
            }
            return false;
        }

        public void MoveHoleAnim(Vector2 targetPos, bool instant = false)
        {
            StartCoroutine(DoMoveHoleAnim(targetPos, instant));
        }

        /// <summary>
        /// Switches the overlay's input blocking on or off together: the plain background, the
        /// raycast targets of the four shading images and the pointing image, and whether the
        /// continue button can be pressed. Unassigned references are skipped by Unity's null test.
        /// </summary>
        public void ActivateBlocking(bool active)
        {
            if(TutorialBackground)
                TutorialBackground.SetActive(active);

            if (bck1)
                bck1.raycastTarget = active;

            if (bck2)
                bck2.raycastTarget = active;

            if (bck3)
                bck3.raycastTarget = active;

            if (bck4)
                bck4.raycastTarget = active;            

            if (pointingbck)
                pointingbck.raycastTarget = active;
                            
            if (Continue)
                Continue.interactable = active;
        }

        IEnumerator DoMoveHoleAnim(Vector2 target, bool instant = false)
        {
            // The arrow stays hidden for the whole move and is shown again at the end.
            TutorialArrow.gameObject.SetActive(false);
            if (!instant)
            {
                // Each frame the hole moves at most MoveSpeed times deltaTime toward the target,
                // in local units, until it is within 0.1. Example: 100 units at MoveSpeed 20 takes
                // about 5 seconds.
                while (Vector2.Distance(TutorialHole.transform.localPosition, target) > 0.1f)
                {
                    // Assigning a Vector2 to localPosition also sets the local z to 0.
                    TutorialHole.transform.localPosition = Vector2.MoveTowards(TutorialHole.transform.localPosition, target, MoveSpeed * Time.deltaTime);
                    yield return null;
                }
            }
            else
            {
                TutorialHole.transform.localPosition = target;
            }
            TutorialArrow.gameObject.SetActive(true);
            // Control goes back to the task, which snaps the arrow onto the hole and sets it up
            // again, hiding it once more on text-only steps.
            if (CurrentTask != null)
            {
                CurrentTask.MoveHoleAnimDone();
            }
        }
    }

    /// <summary>
    /// Carries what PrepareToOpenWindow passes to the task. Shadow defaults to true and
    /// ReactOnClick to false. Constructors that take no NextStepAction leave it null, and
    /// Initialize then adds no step listener.
    /// </summary>
    class TutorialContext
    {
        public TutorialTask Task;
        public List<Transform> ObjectsPositions;
        public object Controller;
        public bool ReactOnClick;
        public bool Shadow = true;
        public object ParamObject;
        public Action<int> NextStepAction;

        public TutorialContext(TutorialTask givenTask, List<Transform> objectsPositions, object controller, bool reactOnClick, object paramObject, Action<int> nextStepAction)
        {
            Task = givenTask;
            ObjectsPositions = objectsPositions;
            Controller = controller;
            ReactOnClick = reactOnClick;
            ParamObject = paramObject;
            NextStepAction = nextStepAction;
        }
        public TutorialContext(TutorialTask givenTask, List<Transform> objectsPositions, object controller, bool reactOnClick, bool shadow, Action<int> nextStepAction)
        {
            Task = givenTask;
            ObjectsPositions = objectsPositions;
            Controller = controller;
            ReactOnClick = reactOnClick;
            this.Shadow = shadow;
            NextStepAction = nextStepAction;
        }
        public TutorialContext(TutorialTask givenTask, List<Transform> objectsPositions, object controller, bool reactOnClick, object paramObject)
        {
            Task = givenTask;
            ObjectsPositions = objectsPositions;
            Controller = controller;
            ReactOnClick = reactOnClick;
            ParamObject = paramObject;
        }
        public TutorialContext(TutorialTask givenTask, List<Transform> objectsPositions, object controller, bool reactOnClick, bool shadow)
        {
            Task = givenTask;
            ObjectsPositions = objectsPositions;
            Controller = controller;
            ReactOnClick = reactOnClick;
            Shadow = shadow;
        }
        public TutorialContext(TutorialTask givenTask, List<Transform> objectsPositions, object controller, bool reactOnClick)
        {
            Task = givenTask;
            ObjectsPositions = objectsPositions;
            Controller = controller;
            ReactOnClick = reactOnClick;
        }
        /// <summary>
        /// The chest tutorials' form: like the other menu tutorials, a step ends when the player
        /// taps the focused object. This window draws no bottom gradient and colours no object,
        /// so BottomGradient and Colored are not kept.
        /// </summary>
        public TutorialContext(TutorialTask givenTask, List<Transform> objectsPositions, object controller, bool BottomGradient, UnityEngine.Object Colored = null)
        {
            Task = givenTask;
            ObjectsPositions = objectsPositions;
            Controller = controller;
            ReactOnClick = true;
        }
        /// <summary>
        /// The minimal form has no controller and no step callback, clicks on the hole do not
        /// advance, and the shading stays on.
        /// </summary>
        public TutorialContext(TutorialTask givenTask, List<Transform> objectsPositions)
        {
            Task = givenTask;
            ObjectsPositions = objectsPositions;
        }
    }
}
