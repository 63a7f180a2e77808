using System.Collections.Generic;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.Navigation;
using Assets.Scripts.Windows.Extensions;
using Assets.Scripts.Windows.Tutorial;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    /// <summary>
    /// Pop-up opened by the upgrade window, with the card's ID, once a card was upgraded. Continue
    /// closes it. When it opens, the album tutorial may point at Continue; that step ends in
    /// TutorialAlbumBtnWindowCallback, which also leaves the upgrade window for the home screen.
    /// </summary>
    public class PlayerUpgradeWindowController : WindowControllerExtended
    {
        [Space(10)]
        public Button ContinueButton;
        public TutorialAlbumController AlbumController;

        public override void OnWindowOpened()
        {
            base.OnWindowOpened();

            if (AlbumController != null)
            {
                AlbumController.InitializeTutorial(this);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            ContinueButton.onClick.AddListener(OnContinueClicked);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            ContinueButton.onClick.RemoveListener(OnContinueClicked);
        }

        /// <summary>
        /// Ends the album tutorial's step on Continue: this pop-up and the upgrade window close,
        /// the navigation goes home, and the step is saved as played.
        /// </summary>
        public void TutorialAlbumBtnWindowCallback(WindowReturnData windowReturnData)
        {
            CloseWindow();
            Singleton<WindowManager>.Instance.CloseWindow(WindowID.UpgradeCard, null);
            FindObjectOfType<NavigationBarController>().TutorialOnHomeClicked();
            GlobalData.HintsData.TutorialCompleted(new List<string> { "AlbumTutorial4Played" }, true);
            GlobalData.HintsData.Save();
        }

        private void OnContinueClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            CloseWindow();
        }
    }
}
