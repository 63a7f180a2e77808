/*
 * Drives the quest board button by counting quests that have reached their threshold but are not
 * yet claimed, and showing that number on an alert badge. The count is refreshed on enable,
 * whenever the PlayFab manager signals that the quest board loaded, and after the daily quests
 * window closes. A click opens that window under the parent MainScreenController.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Screens.MainScreen;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons
{
    public class QuestboardButton : MonoBehaviour
    {
        #region Public Fields

        public Button Button;
        public MainScreenController parentController;
        public GameObject alert;
        public TextMeshProUGUI num;
        
        private int _cnt;
        /// <summary>
        /// Set while the daily quests window is open, so repeated clicks open it only once; only
        /// the close callback clears it.
        /// </summary>
        private bool _buttonClicked;

        #endregion

        #region Utility Methods

        public void OnEnable()
        {
            if (Button != null)
            {
                Button.onClick.AddListener(OnClicked);
            }
            if (Singleton<PlayfabManager>.Instance)
            {
                Singleton<PlayfabManager>.Instance.SignalOnQuestboardLoaded.AddListener(Refresh);
            }
            Refresh();
        }

        public void OnDisable()
        {
            if (Button != null)
            {
                Button.onClick.RemoveListener(OnClicked);
            }
            if (Singleton<PlayfabManager>.Instance)
            {
                Singleton<PlayfabManager>.Instance.SignalOnQuestboardLoaded.RemoveListener(Refresh);
            }
        }

        void UpdateVisual()
        {
        }

        private void OnClicked()
        {
            if (!_buttonClicked)
            {
                SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
                Singleton<WindowManager>.Instance.OpenWindow(WindowID.DailyQuests,
                                                             WindowManager.GetParentWindowDetail(gameObject),
                                                             parentController,
                                                             OnWindowClosedCallback);
                _buttonClicked = true;
            }
        }

        /// <summary>
        /// Called by the window manager when the quests window closes; claiming quests there
        /// changes the count, hence the Refresh.
        /// </summary>
        public void OnWindowClosedCallback(WindowReturnData windowReturnData)
        {
            _buttonClicked = false;
            Refresh();
        }

        /// <summary>
        /// Recounts from scratch each time; with a null manager, board or quest list the count
        /// stays 0 and the alert hides.
        /// </summary>
        private void Refresh()
        {
            _cnt = 0;

            if (Singleton<PlayfabManager>.Instance != null
                && Singleton<PlayfabManager>.Instance.Qboard != null
                && Singleton<PlayfabManager>.Instance.Qboard.QuestsData != null)
            {
                foreach (var quest in Singleton<PlayfabManager>.Instance.Qboard.QuestsData)
                {
                    // Example: quests at 5/5 unclaimed, 10/8 claimed and 2/4 give a count of 1,
                    // shown as "1".
                    if (quest.value >= quest.threshold_value && !quest.claimed)
                    {
                        _cnt++;
                    }
                }
            }
            if (_cnt > 0)
            {
                alert.SetActive(true);

                // The number label is optional, but alert must be assigned.
                if (num)
                {
                    num.text = _cnt.ToString();
                }
            }
            else
            {
                alert.SetActive(false);
            }
        }

        #endregion
    }
}
