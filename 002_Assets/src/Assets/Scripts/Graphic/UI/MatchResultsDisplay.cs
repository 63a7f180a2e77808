/*
 * Shows the crown totals and crown changes from the last match result held by the PlayfabManager
 * singleton. When the view opens before any result exists, the text fields are hidden and
 * UpdateValues is subscribed to the results signal. The first call that finds a result removes
 * that listener before filling in the texts. The _bWaitingForMatchResults flag ties each
 * AddListener to exactly one RemoveListener, whether it happens on arrival or when the view hides.
 */
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Behaviour;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic.UI
{
	public class MatchResultsDisplay : AViewBehaviour
	{
		public TextMeshProUGUI CrownsLeft;

		public TextMeshProUGUI CrownsRight;

		public TextMeshProUGUI CrownsDiffLeft;

		public TextMeshProUGUI CrownsDiffRight;

		public Color Green;

		public Color Red;

		/// <summary>
		/// True only while UpdateValues is registered on SignalOnMatchResultsReceived, so that
		/// Unsubscribe removes the listener at most once and only if it was added.
		/// </summary>
		private bool _bWaitingForMatchResults;

		public override void OnShowView(BaseParentViewBehaviour parentView)
		{
			base.OnShowView(parentView);
			UpdateValues();
			if (Singleton<PlayfabManager>.Instance.LastMatchResults == null)
			{
				_bWaitingForMatchResults = true;
				Singleton<PlayfabManager>.Instance.SignalOnMatchResultsReceived.AddListener(UpdateValues);
			}
		}

		public override void OnHideView(BaseParentViewBehaviour parentView)
		{
			base.OnHideView(parentView);
			Unsubscribe();
		}

		private void Unsubscribe()
		{
			if (_bWaitingForMatchResults)
			{
				_bWaitingForMatchResults = false;
				Singleton<PlayfabManager>.Instance.SignalOnMatchResultsReceived.RemoveListener(UpdateValues);
			}
		}

		public void UpdateValues()
		{
			MatchResults lastMatchResults = Singleton<PlayfabManager>.Instance.LastMatchResults;
			TextMeshProUGUI[] crownTexts = new TextMeshProUGUI[4] { CrownsLeft, CrownsRight, CrownsDiffLeft, CrownsDiffRight };
			for (int i = 0; i < crownTexts.Length; i++)
			{
				if (crownTexts[i] != null)
				{
					// Hides the crown labels while no result exists and shows them again once one
					// arrives.
					crownTexts[i].gameObject.SetActive(lastMatchResults != null);
				}
			}
			if (lastMatchResults == null)
			{
				return;
			}
			// Once a result is present, the listener is no longer needed, so the next signal will
			// not redraw.
			Unsubscribe();
			CrownsLeft.text = lastMatchResults.OrigOwnPts.ToString();
			CrownsRight.text = lastMatchResults.OrigOppPts.ToString();
			// Because of Mathf.Abs, the loser delta always shows with a minus: LoserP of -20 or 20
			// both display as "-20", while WinnerP 30 displays as "+30". LastTimeAddedCrowns takes
			// LoserP with its own sign.
			if (lastMatchResults.Won)
			{
				CrownsDiffLeft.text = "+" + lastMatchResults.WinnerP;
				Singleton<PlayfabManager>.Instance.LastTimeAddedCrowns = lastMatchResults.WinnerP;
				CrownsDiffLeft.color = Green;
				CrownsDiffRight.text = "-" + Mathf.Abs(lastMatchResults.LoserP);
				CrownsDiffRight.color = Red;
			}
			else
			{
				Singleton<PlayfabManager>.Instance.LastTimeAddedCrowns = lastMatchResults.LoserP;
				CrownsDiffLeft.text = "-" + Mathf.Abs(lastMatchResults.LoserP);
				CrownsDiffLeft.color = Red;
				CrownsDiffRight.text = "+" + lastMatchResults.WinnerP;
				CrownsDiffRight.color = Green;
			}
		}
	}
}
