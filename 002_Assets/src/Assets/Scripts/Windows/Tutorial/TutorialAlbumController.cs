/*
 * Runs the album tutorial one step at a time. Each call opens the main tutorial window on the root
 * for the first step not yet recorded as played in GlobalData.HintsData. The owning controller
 * passes itself in, and each step casts that object to the controller type it expects and
 * highlights one of its objects. A failed cast or a missing reference aborts the step, logs it,
 * calls SetAllTutorialsPlayed and reports a crash progress event.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.Navigation;
using Assets.Scripts.Screens.AlbumScreen;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.MainScreen;
using DorlaVia.View.Window;
using Assets.Scripts.Utils.Firebase;
using DorlaVia.Utils;

namespace Assets.Scripts.Windows.Tutorial
{
	public class TutorialAlbumController : MonoBehaviour
	{
		#region Fields

		/// <summary>
		/// Held as a plain Object because each step casts it to a different controller type.
		/// </summary>
		private UnityEngine.Object _parentController;

		public TutorialTask AlbumTutorial1;

		public TutorialTask AlbumTutorial2;

		public TutorialTask AlbumTutorial3;

		public TutorialTask AlbumTutorial4;

		public TutorialTask AlbumTutorial4b;

		public TutorialTask AlbumTutorial5;

		#endregion

		/// <summary>
		/// Stores the parent before the first step runs. Later calls to CallTutorialList reuse it.
		/// </summary>
		public void InitializeTutorial(UnityEngine.Object parentController)
		{
			this._parentController = parentController;
			CallTutorialList();
		}

		/// <summary>
		/// The else-if chain picks the first step that is assigned and unplayed, so at most one
		/// tutorial window opens per call. Only NullReferenceException and InvalidCastException are
		/// caught here; any other exception propagates.
		/// </summary>
		public void CallTutorialList()
		{
			try
			{
				// Tutorial 1: Chest
				if (AlbumTutorial1 != null && !GlobalData.HintsData.AlbumTutorial1Played)
				{
					FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._1_01_TutChestShow);

					// Highlights the navigation bar's album hint. This is the only step that also
					// passes an open-window callback.
					var tutTargets = new List<GameObject>(){((NavigationBarController) this._parentController).AlbumHint.gameObject};

                    Singleton<WindowManager>.Instance.OpenWindowOnRoot (WindowID.TutorialMain, new TutorialContext (AlbumTutorial1, TutorialMainWindow.GetObjectTransforms(tutTargets), this._parentController, true),
					                                                    ((NavigationBarController) this._parentController).TutorialAlbumBtnWindowCallback,
					                                                    ((NavigationBarController) this._parentController).TutorialAlbumBtnOpenWindowCallback);
				}
				// Tutorial 2: AlbumTutorialHighlight1
				else if (AlbumTutorial2 != null && !GlobalData.HintsData.AlbumTutorial2Played)
				{
					FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._1_05_TutAlbumSelectThisPlayer);

					// Targets the team card whose ID comes from the default tutorial card ID.
					var tutTargets = new List<GameObject>(){
						((AlbumScreenController) this._parentController).TeamController.
						GetCardFromTeam(CardIDUtils.ToEnum(CardIDUtils.DefaultTutorial)).gameObject};

                    Singleton<WindowManager>.Instance.OpenWindowOnRoot (WindowID.TutorialMain, new TutorialContext (AlbumTutorial2, TutorialMainWindow.GetObjectTransforms (tutTargets), this._parentController, true),
					                                                    ((AlbumScreenController) this._parentController).TutorialAlbumBtnWindowCallback, null);
				}
				// Tutorial 3: AlbumTutorialHighlight2
				else if (AlbumTutorial3 != null && !GlobalData.HintsData.AlbumTutorial3Played)
				{
					// The start flag is recorded before the window opens. A later call while step
					// 3 is still unplayed therefore opens nothing, and because this branch was
					// taken it does not move on to later steps.
					if (!GlobalData.HintsData.AlbumTutorial3Start)
					{
						GlobalData.HintsData.TutorialCompleted(new List<string>(){"AlbumTutorial3Start"}, true);
						FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._1_06_TutAlbumClickUpgrade);

						var tutTargets = new List<GameObject>(){((UpgradeCardController) this._parentController).Upgradebutton.gameObject};
						
	                    Singleton<WindowManager>.Instance.OpenWindowOnRoot (WindowID.TutorialMain, new TutorialContext (AlbumTutorial3, TutorialMainWindow.GetObjectTransforms (tutTargets), this._parentController, true),
						                                                    ((UpgradeCardController) this._parentController).TutorialAlbumBtnWindowCallback, null);
					}
				}
				// Tutorial 4: AlbumTutorialHighlight3
				else if (AlbumTutorial4 != null && !GlobalData.HintsData.AlbumTutorial4Played && GlobalData.HintsData.AlbumTutorial3Played)
				{
					// Step 4 runs only after step 3 is recorded as played.
					FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._1_07_TutAlbumCloseUpgradeWindow);

					var tutTargets = new List<GameObject>(){((PlayerUpgradeWindowController) this._parentController).ContinueButton.gameObject};

					Singleton<WindowManager>.Instance.OpenWindowOnRoot (WindowID.TutorialMain, new TutorialContext (AlbumTutorial4, TutorialMainWindow.GetObjectTransforms (tutTargets), this._parentController, true),
					                                                    ((PlayerUpgradeWindowController) this._parentController).TutorialAlbumBtnWindowCallback, null);
				}
				// Tutorial 4b: AlbumTutorialHighlight4
				else if (AlbumTutorial4b != null && !GlobalData.HintsData.AlbumTutorial4bPlayed && !GlobalData.HintsData.AlbumTutorial5Played)
				{
					// This step is skipped once step 5 is played, even if 4b never ran. The
					// started flag is set before the window opens.
					FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._1_07b_TutAlbumCloseAlbum);
					GlobalData.HintsData.AlbumTutorial4bStarted = true;
					var nextCard = ((AlbumScreenController) this._parentController).TeamController.GetCardFromTeam(CardIDUtils.ToEnum(CardIDUtils.DefaultSecond)).gameObject;
					// The same card object is listed twice, which gives the window two target
					// transforms.
					var tutTargets = new List<GameObject>(){nextCard, nextCard};

					Singleton<WindowManager>.Instance.OpenWindowOnRoot (WindowID.TutorialMain, new TutorialContext (AlbumTutorial4b, TutorialMainWindow.GetObjectTransforms (tutTargets), this._parentController, true),
					                                                    ((AlbumScreenController) this._parentController).TutorialAlbumBtnWindowCallbackClose, null);
				}
				// Tutorial 5: Starting Match
				else if (AlbumTutorial5 != null && !GlobalData.HintsData.AlbumTutorial5Played)
				{
					FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._1_08_TutStartMatch2);

					// Highlights the main screen's start match button, so the parent must be a
					// MainScreenController at this point.
					var tutTargets = new List<GameObject>(){((MainScreenController) this._parentController).StartMatchButton.gameObject};

					Singleton<WindowManager>.Instance.OpenWindowOnRoot (WindowID.TutorialMain, new TutorialContext (AlbumTutorial5, TutorialMainWindow.GetObjectTransforms (tutTargets), this._parentController, true),
					                                                    ((MainScreenController) this._parentController).TutorialAlbumBtnWindowCallback, null);
				}
			}
			catch (NullReferenceException e)
			{
				HandleException (e, "NullReferenceException");
			}
			catch (InvalidCastException e)
			{
				HandleException (e, "InvalidCastException");
			}
		}

		/// <summary>
		/// Logs the exception type, message and stack trace. It then calls SetAllTutorialsPlayed
		/// and reports the album crash progress event.
		/// </summary>
		private void HandleException(Exception e, string type)
		{
			Debug.LogError ("Could not initialize album tutorial: "+ type + ": " + e.Message + Environment.NewLine + e.StackTrace);

			GlobalData.HintsData.SetAllTutorialsPlayed();
			
			FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart.TutCrashedAlbum);
		}
	}
}
