using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    /// <summary>
    /// Opened by the profile display with a level the player has gained: shows the level and its
    /// reward. Claim (or the back key) pays the reward into the wallet, which sends it to the
    /// server, marks the level as shown and closes; the profile display then opens the window for
    /// the next level gained, if any.
    /// </summary>
    public class PlayerLevelUpWindowController : WindowControllerExtended
    {
        [Space(10)]
        public TextMeshProUGUI LevelText;
        public RewardsDisplay RewardsDisplay;
        public Button ClaimButton;

        private int _level;
        private List<CurrencyAmount> _rewards;

        protected override void OnEnable()
        {
            base.OnEnable();

            ClaimButton.onClick.AddListener(OnClaimClicked);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            ClaimButton.onClick.RemoveListener(OnClaimClicked);
        }

        public override void PrepareToOpenWindow(object context)
        {
            _level = (int)context;
            _rewards = new List<CurrencyAmount>(Singleton<PlayfabManager>.Instance.Player.GetLevelReward(_level));

            LevelText.text = _level.ToString();
            RewardsDisplay.DeleteRewards();
            StartCoroutine(RewardsDisplay.ShowRewards(_rewards));
        }

        public override void HandleBackKeyPress()
        {
            if (CloseWindowOnBackPress)
                OnClaimClicked();
        }

        /// <summary>
        /// Pays only while the level is still pending, so a second tap before the window has
        /// closed pays nothing.
        /// </summary>
        private void OnClaimClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            if (Singleton<PlayfabManager>.Instance.Player.SubscribeLevel(_level))
            {
                RewardsDisplay.ApplyRewards(_rewards);
            }
            CloseWindow();
        }
    }
}
