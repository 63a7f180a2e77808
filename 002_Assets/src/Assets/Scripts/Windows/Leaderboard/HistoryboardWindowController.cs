/*
 * Match-history window. Scrolling is off while the window prepares to open and after it closes,
 * and on only while it is open. Opening also logs a menu screen view to Firebase under
 * WindowID.MatchHistory. The close button's listener is tied to enable and disable and closes the
 * window.
 */
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Leaderboard
{
    public class HistoryboardWindowController : WindowControllerExtended
    {
        public Button CloseButton;
        public ScrollRect Scroller;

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
            // Scrolling stays off during opening, and OnWindowOpened turns it back on.
            Scroller.enabled =false;
        }

        public override void OnWindowOpened()
        {
            Scroller.enabled = true;
            // The screen name logged is the MatchHistory window id, not the class name.
            FirebaseManager.LogNewScreen(WindowID.MatchHistory.ToString(), FirebaseManager.PuppetScreenClass.Menu);
        }

        public override void OnWindowClosed(bool onPreload)
        {
            // This runs for every close, including the onPreload case.
            Scroller.enabled = false;
        }

        private void OnCloseButtonClicked()
        {
            CloseWindow();
        }
    }
}
