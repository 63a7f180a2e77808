/*
 * Window that wraps a LeaderboardDisplayController. Before the window opens, it rebuilds the
 * display for the currently shown leaderboard. The scroll view is enabled while the window is open
 * and disabled when it closes. Opening also logs a screen view through FirebaseManager, and the
 * close button closes the window.
 */
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Leaderboard
{
    public class LeaderboardWindowController : WindowControllerExtended
    {
        public Button CloseButton;
        public ScrollRect Scroller;
        public LeaderboardDisplayController Display;

        private void OnEnable()
        {
            if (CloseButton != null)
            {
                CloseButton.onClick.AddListener(OnCloseButtonClicked);
            }
        }

        private void OnDisable()
        {
            if (CloseButton != null)
            {
                CloseButton.onClick.RemoveListener(OnCloseButtonClicked);
            }
        }

        public override void PrepareToOpenWindow(object context)
        {
            Display.UpdateShownLeaderBoard();
        }

        public override void OnWindowOpened()
        {
            Scroller.enabled = true;
            FirebaseManager.LogNewScreen(WindowID.MatchHistory.ToString(), FirebaseManager.PuppetScreenClass.Menu);
        }

        public override void OnWindowClosed(bool onPreload)
        {
            Scroller.enabled = false;
        }

        private void OnCloseButtonClicked()
        {
            CloseWindow();
        }
    }
}
