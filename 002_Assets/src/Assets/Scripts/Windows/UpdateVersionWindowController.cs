/*
 * A window that offers the player a reward for updating the app. OnEnable wires the button and
 * shows the reward amount, and OnDisable unwires it. A click plays the button sound, asks the
 * PlayFab manager for the update reward, then opens a fixed store link through
 * Application.OpenURL.
 */
using Assets.Scripts.Data;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    public class UpdateVersionWindowController : Extensions.WindowControllerExtended
    {
        [Space(10)]
        public Button UpdateAppButton;
        public TextMeshProUGUI Display;
       
        private void OnEnable()
        {
            UpdateAppButton.onClick.AddListener(OnUpdateAppClicked);
            // Shows the configured reward with a plus sign; for example 50 becomes "+50".
            Display.text = "+" + GlobalData.ApplicationDataLoaded.RewardUpdate;
        }

        void OnDisable()
        {
            UpdateAppButton.onClick.RemoveListener(OnUpdateAppClicked);
        }

        /// <summary>
        /// The open context is ignored; the display is filled in OnEnable instead.
        /// </summary>
        public override void PrepareToOpenWindow(object context)
        {
        }

        private void OnUpdateAppClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick, false);

            PlayfabManager.Instance.RequestAppUpdateReward();
            Application.OpenURL("market://details?id=com.belritro.card.crushers.ccg");
        }
    }
}
