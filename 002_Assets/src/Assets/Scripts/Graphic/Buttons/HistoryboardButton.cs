/*
 * Opens the match history window from a button and asks the server manager to load the history
 * board. Loading is requested on every enable and again on each accepted click, and the loaded
 * signal is subscribed only while enabled. The _buttonClicked flag blocks further clicks until the
 * window's close callback clears it, so repeated taps open the window once.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Screens.MainScreen;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons
{
    public class HistoryboardButton : MonoBehaviour
    {

        public Button Button;
        public MainScreenController parentController;
        private bool _buttonClicked;

        public void OnEnable()
        {
            if (Button != null)
            {
                Button.onClick.AddListener(OnClicked);
            }

            // The truth test skips the server wiring when there is no manager instance.
            if (PlayfabManager.Instance)
            {
                PlayfabManager.Instance.SignalOnHistoryboardLoaded.AddListener(UpdateVisual);
                PlayfabManager.Instance.GetHistoryboard();
            }
        }

        public void OnDisable()
        {
            if (Button != null)
            {
                Button.onClick.RemoveListener(OnClicked);
            }

            if (PlayfabManager.Instance)
            {
                PlayfabManager.Instance.SignalOnHistoryboardLoaded.RemoveListener(UpdateVisual);
            }
        }

        private void UpdateVisual()
        {
        }

        private void OnClicked()
        {
            if (!_buttonClicked)
            {
                PlayfabManager.Instance.GetHistoryboard();
                SoundManager.PlaySFX(SoundModel.Instance.ButtonClick, false);
                // The main screen controller is passed to the window, and OnWindowClosedCallback
                // is handed over so the click lock set next can be released when the window
                // closes.
                Singleton<WindowManager>.Instance.OpenWindow(WindowID.MatchHistory, WindowManager.GetParentWindowDetail(this.gameObject), parentController, OnWindowClosedCallback);
                _buttonClicked = true;
            }
        }

        public void OnWindowClosedCallback(WindowReturnData windowReturnData)
        {
            _buttonClicked = false;
        }

    }
}
