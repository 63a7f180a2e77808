/*
 * Lets the player submit a display name or skip the dialog. A submit shows an error if the name is
 * under three characters. Otherwise it subscribes to two PlayfabManager signals and asks for the
 * name change. A later player-info load closes the window, and a failure shows the name-taken
 * error. Tutorial analytics are logged only while ChangeNameSkippedTimes is below 1. Skipping
 * raises and saves that counter, drops any pending subscriptions and closes the window.
 */
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
	public class ChangeNameWindowController : WindowControllerExtended
	{
		public Button ButtonSubmit;
		public Button ButtonSkip;
		public TextMeshProUGUI nameText;
		public GameObject ErrorNameTaken;
		public GameObject ErrorNameTooShort;

		/// <summary>
		/// True while a name request is pending, so extra clicks cannot send a second request or
		/// register the listeners twice. Either callback clears it.
		/// </summary>
		private bool _bWaiting = false;

		public override void PrepareToOpenWindow (object context)
		{
		}

		private void OnEnable ()
		{
			ButtonSubmit.onClick.AddListener (OnSubmitClick);
			ButtonSkip.onClick.AddListener (OnSkipClick);
		}

		void OnDisable ()
		{
			ButtonSubmit.onClick.RemoveListener (OnSubmitClick);
			ButtonSkip.onClick.RemoveListener (OnSkipClick);
		}

		private void OnSubmitClick ()
		{
			//log
			if (ApplicationData.ChangeNameSkippedTimes < 1 && !_bWaiting) {
				FirebaseManager.LogTutorialProgress (FirebaseManager.TutorialPart.SubmittedName);
			}

			// Whitespace counts toward the length: "ab" shows the too-short error, and "abc"
			// passes on to the request.
			if (string.IsNullOrEmpty (nameText.text) ||
			    nameText.text.Length < 3) {
				ErrorNameTooShort.SetActive (true);
				ErrorNameTaken.SetActive (false);
				return;
			}

			if (!_bWaiting) {
				//log
				if (ApplicationData.ChangeNameSkippedTimes < 1) {
					FirebaseManager.LogTutorialProgress (FirebaseManager.TutorialPart.NameValid);
				}

				// The flag is set before the request is sent, so a click while the request is
				// pending only runs the length check again.
				_bWaiting = true;
				RegisterListeners ();
				PlayfabManager.Instance.SetUserName (nameText.text);
			}
		}

		void RegisterListeners ()
		{
			// Success is detected through the player-info-loaded signal, not through a signal that
			// is specific to renaming.
			PlayfabManager.Instance.SignalOnPlayerInfoLoaded.AddListener (OnChangeNameSuccess);
			PlayfabManager.Instance.SignalOnPlayerNameChangeFailed.AddListener (OnChangeNameFailed);
		}

		void UnregisterListeners ()
		{
			if (PlayfabManager.Instance != null) {
				PlayfabManager.Instance.SignalOnPlayerInfoLoaded.RemoveListener (OnChangeNameSuccess);
				PlayfabManager.Instance.SignalOnPlayerNameChangeFailed.RemoveListener (OnChangeNameFailed);
			}
		}

		void OnChangeNameSuccess ()
		{
			_bWaiting = false;
			//log
			if (ApplicationData.ChangeNameSkippedTimes < 1) {
				FirebaseManager.LogTutorialProgress (FirebaseManager.TutorialPart.NameAvailable);
			}

			// Both callbacks remove the listeners, so a later player-info load that has nothing to
			// do with renaming cannot close a reopened window.
			UnregisterListeners ();
			CloseWindow ();
		}

		void OnChangeNameFailed ()
		{
			_bWaiting = false;
			UnregisterListeners ();
			ErrorNameTooShort.SetActive (false);
			ErrorNameTaken.SetActive (true);
		}

		private void OnSkipClick ()
		{
			//log
			if (ApplicationData.ChangeNameSkippedTimes < 1) {
				FirebaseManager.LogTutorialProgress (FirebaseManager.TutorialPart.NameDialogSkipped);
			}

			// After the first skip, the counter is at least 1, and this window stops all tutorial
			// logging, including on later submits.
			ApplicationData.ChangeNameSkippedTimes++;
			ApplicationData.Save ();
			// If a request is still pending at skip time, removing the listeners here keeps its
			// callback from acting on the closed window.
			UnregisterListeners ();
			CloseWindow ();
		}
	}
}
