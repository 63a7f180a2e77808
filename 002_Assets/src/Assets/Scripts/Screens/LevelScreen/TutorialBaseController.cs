/*
 * Abstract base for per-level tutorial controllers, which supply initialization, task dispatch,
 * event handling and a readiness check. HandleException is their shared failure path: it logs the
 * error with its stack trace, marks all tutorials as played, and reports a crashed-tutorial
 * progress event to Firebase.
 */
using System;
using Assets.Scripts.Data;
using Assets.Scripts.Utils.Firebase;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen
{
    public abstract class TutorialBaseController : MonoBehaviour
    {
        public class GameTutorialException : Exception
        {
            public GameTutorialException(string message) : base(message)
            {
            }
        }

        public abstract void InitializeTutorial(UnityEngine.Object parentController);
        public abstract void CallTutorialList();
        public abstract void CallTutorialEvent(string eventName, object data = null);
        public abstract bool IsReadyToStart();

        protected void HandleException(Exception e, string type)
        {
            Debug.LogError("Could not initialize game tutorial, skipping all tutorials: " + type + ": " + e.Message
                + Environment.NewLine + e.StackTrace);
            GlobalData.HintsData.SetAllTutorialsPlayed();

            // Firebase log info
            FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart.TutCrashedChest);
        }
    }
}
