using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Timers;
using Assets.Scripts.Windows.Tutorial;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.MainScreen
{
    /// <summary>
    /// Main menu screen: the start-match button and the chest slots. The chest and album tutorials
    /// point at them and come back here when the player taps the highlighted part.
    /// </summary>
    public class MainScreenController : PuppetBaseScreenController
    {
        public Button StartMatchButton;
        public LinkedChestTimer[] ChestSlots;
        public TutorialChestController ChestController;

        protected override void ShowScreen()
        {
            base.ShowScreen();
            if (StartMatchButton)
            {
                StartMatchButton.onClick.AddListener(OnStartMatchClicked);
            }
        }

        protected override void HideScreen()
        {
            base.HideScreen();
            if (StartMatchButton)
            {
                StartMatchButton.onClick.RemoveListener(OnStartMatchClicked);
            }
        }

        /// <summary>
        /// Each time the screen gets the focus back (its first showing, or the last window closed)
        /// the chest tutorial shows its next step that points at this screen.
        /// </summary>
        public override void OnScreenFocusChange(bool hasFocus)
        {
            base.OnScreenFocusChange(hasFocus);
            if (hasFocus && ChestController != null)
            {
                ChestController.InitializeTutorial(this);
            }
        }

        /// <summary>
        /// Starts the player's current multiplayer match; while an opponent is still being asked
        /// for (the next one, or a revenge's), the match starts once it has come.
        /// </summary>
        public void OnStartMatchClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            if (MultiplayerData.IsCurrentlyGettingOpponent)
            {
                MultiplayerData.OnOpponentTeamLoadedSignal.AddOnce(StartLeagueMatch);
                return;
            }
            StartLeagueMatch();
        }

        private void StartLeagueMatch()
        {
            MultiplayerLeaguesManager.Instance.StartMatch();
        }

        /// <summary>
        /// The slot that holds the tutorial chest, else the first slot.
        /// </summary>
        public LinkedChestTimer GetTutorialChestSlot()
        {
            for (int i = 0; i < ChestSlots.Length; i++)
            {
                if (GlobalData.TruhlyData.GetTruhla(ChestSlots[i].SlotIndex).ChestID == ChestID.Tutorial)
                {
                    return ChestSlots[i];
                }
            }

            return ChestSlots[0];
        }

        public void TutorialChestBtnWindowCallback(WindowReturnData windowReturnData)
        {
            GlobalData.HintsData.TutorialCompleted(new List<string> { "ChestTutorial1Played" });
            GlobalData.HintsData.Save();

            GetTutorialChestSlot().OpenTutorialChest();
        }

        public void TutorialChestDoneBtnWindowCallback(WindowReturnData windowReturnData)
        {
            GlobalData.HintsData.TutorialCompleted(new List<string> { "ChestTutorial3Played" });
            GlobalData.HintsData.Save();

            GetTutorialChestSlot().ClaimTutorialChest();
        }

        public void TutorialAlbumBtnWindowCallback(WindowReturnData windowReturnData)
        {
            GlobalData.HintsData.TutorialCompleted(new List<string> { "AlbumTutorial5Played" });
            GlobalData.HintsData.Save();

            OnStartMatchClicked();
        }
    }
}
