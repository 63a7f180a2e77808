/*
 * Closes itself when its close button is clicked, after playing the button click sound. It shows
 * no data and ignores its open context.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Adverts;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Core.Dough;
using PlayFab;

namespace Assets.Scripts.Windows.Leaderboard
{
	public class TournamentRewardsWindow : WindowControllerExtended
	{
		#region Game object fields

		public Button CloseButton;
		
		#endregion

		#region Fields

		#endregion

		#region Accessors

		#endregion

		#region Window Callbacks

		public override void PrepareToOpenWindow(object context)
		{
		}

		#endregion

		#region Listeners

		/// <summary>
		/// The listener is added on enable and removed on disable, so repeated activation never
		/// stacks click handlers. A missing button is skipped.
		/// </summary>
		private void OnEnable()
		{
			if (this.CloseButton != null)
				this.CloseButton.onClick.AddListener(this.OnCloseClick);
		}

		private void OnDisable()
		{
			if (this.CloseButton != null)
				this.CloseButton.onClick.RemoveListener(this.OnCloseClick);
		}

		#endregion
		
		/// <summary>
		/// Plays the shared click sound first, then closes without a result.
		/// </summary>
		private void OnCloseClick()
		{
			SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
			
			this.CloseWindow();
		}
	}
}
