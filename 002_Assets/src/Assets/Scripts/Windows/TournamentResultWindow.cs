/*
 * Presents a finished tournament's rank and diamond reward, styled for its period.
 * PrepareToOpenWindow takes a PlayfabManager.TournamentHistory and picks the matching daily,
 * weekly or monthly preset. It applies that preset's localization term, token sprite and ribbon
 * color, then fills in the reward and position. The continue button only closes the window.
 */
using System;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Windows.Extensions;
using I2.Loc;
using DorlaVia.I2Utils;
using DorlaVia.Server.Playfab;
using UnityEngine;

namespace Assets.Scripts.Windows
{
    public class TournamentResultWindow : WindowControllerExtended
    {
        #region Game object fields

        [Header("Setup")]
        public UnityEngine.UI.Button ContinueButton;
        
        public TMPro.TextMeshProUGUI PositionText;

        public CurrencyDisplay       RewardDisplay;
        
        public Localize TournamentText;
        
        public UnityEngine.UI.Image[] Tokens;
        
        public UnityEngine.UI.Image[] Ribbons;

        #endregion
        
        // Structures
		
		[Serializable]
		class TournamentData
		{
			/// <summary>
			/// Localization term selector whose Term string is copied into TournamentText.
			/// </summary>
			public I2TermSelector Term;
			public Sprite       TokenIcon;
			/// <summary>
			/// Tint applied to every image in Ribbons.
			/// </summary>
			public Color        Color;
		}
        
        #region Fields

		/// <summary>
		/// The presets are serialized so they can be filled in the inspector. The initializers give
		/// each one an object even before any data is set.
		/// </summary>
		[Header("Tournaments")]
		[SerializeField]
		private TournamentData DailyTournament = new TournamentData();
		[SerializeField]
		private TournamentData WeeklyTournament = new TournamentData();
		[SerializeField]
		private TournamentData MonthlyTournament = new TournamentData();

        #endregion

        #region Window Callbacks

        public override void PrepareToOpenWindow(object context)
        {
            if (context != null)
            {
                // The cast throws InvalidCastException if the context is another type. A null
                // context leaves the display unchanged.
                var info = (PlayfabManager.TournamentHistory) context;
                
                TournamentData data = null;
                
                switch (info.type)
                {
                	case PlayfabManager.TournamentHistory.TournamentType.daily:
                		data = this.DailyTournament;
                		break;
                	case PlayfabManager.TournamentHistory.TournamentType.weekly:
                		data = this.WeeklyTournament;
                		break;
                	case PlayfabManager.TournamentHistory.TournamentType.monthly:
                		data = this.MonthlyTournament;
                		break;
                	// An unknown type is logged and falls back to the daily preset, so data is
                	// never null below.
                	default:
                		Debug.LogError("Invalid tournament type!");
                		data = DailyTournament;
                		break;
                }
                
                if (this.TournamentText != null)
                {
                    this.TournamentText.Term = data.Term.Term;
                }
                
                if (this.Tokens != null)
                {
                	// Every entry in Tokens receives the same sprite.
                	foreach (UnityEngine.UI.Image image in this.Tokens)
	                {
	                	image.sprite = data.TokenIcon;
	                }
                }
                
                if (this.Ribbons != null)
                {
                	foreach (UnityEngine.UI.Image image in this.Ribbons)
	                {
	                	image.color = data.Color;
	                }
                }
                
                if (RewardDisplay != null)
                {
                    // The reward is always shown as diamonds, whatever the tournament type.
                    RewardDisplay.SetCurrency(new CurrencyAmount(CurrencyID.Diamonds, info.reward));
                }

                if (PositionText != null)
                {
                    // The rank gets a hash prefix, so rank 3 becomes "#3".
                    PositionText.text = "#" + info.rank;
                }

            }
        }

        #endregion
        #region Listeners

        private void OnEnable()
        {
            if (ContinueButton != null)
            {
                ContinueButton.onClick.AddListener(this.OnContinueClick);
            }
        }

        private void OnDisable()
        {
            if (ContinueButton != null)
            {
                ContinueButton.onClick.RemoveListener(this.OnContinueClick);
            }
        }

        #endregion
        
        private void OnContinueClick()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            CloseWindow();
        }
    }
}
