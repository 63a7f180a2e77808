/*
 * Lets the player pick a campaign difficulty through the ASelector base and stores the choice in
 * SoccerCampaignsManager.CurrentDifficulty. Selection runs from 0 to the highest tier whose star
 * threshold the player's total stars meet. Enabling or selecting refreshes the 1-based number, the
 * challenge ribbon and the new-challenge bubble.
 */
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.SoccerMatchManager;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class DifficultySelector : ASelector
{
	[SerializeField] private TextMeshProUGUI DifficultyNumber;
	[SerializeField] private GameObject      ChallengeModeRibbon;
	[SerializeField] private GameObject      NewChallengeBubble;

	protected override void OnEnable()
	{
		base.OnEnable();
		Refresh();
	}

	protected override int GetMaxIndex()
	{
		// With no threshold array, only difficulty 0 is selectable.
		if (SoccerCampaignsManager.Instance.DifficultyUnlockTotalStars == null)
		{
			return 0;
		}

		int newIndex = 0;
		int totalStarsUnlocked = SoccerCampaignsManager.Instance.GetTotalStarsUnlocked();
		// The scan stops at the first unmet threshold, so it relies on ascending thresholds; with
		// {0,10,25} and 12 stars the result is 1.
		for (int i = 0; i < SoccerCampaignsManager.Instance.DifficultyUnlockTotalStars.Length; i++)
		{
			if (totalStarsUnlocked >= SoccerCampaignsManager.Instance.DifficultyUnlockTotalStars[i])
			{
				newIndex = i;
			}
			else
			{
				break;
			}
		}

		return newIndex;
	}

	protected override int GetMinIndex()
	{
		return 0;
	}

	protected override int GetSelectedIndex()
	{
		return SoccerCampaignsManager.Instance.CurrentDifficulty;
	}

	protected override void SetSelectedIndex(int index)
	{
		SoccerCampaignsManager.Instance.CurrentDifficulty = index;
		Refresh();
	}

	private void Refresh()
	{
		if (DifficultyNumber != null)
		{
			// Shown 1-based, so index 0 displays "1".
			DifficultyNumber.text = (SoccerCampaignsManager.Instance.CurrentDifficulty+1).ToString();
		}

		if (ChallengeModeRibbon != null)
		{
			ChallengeModeRibbon.SetActive(SoccerCampaignsManager.Instance.CurrentDifficulty > 0);
		}

		if(NewChallengeBubble != null)
		{
			// The bubble shows only on the highest difficulty seen while a higher one is already
			// unlocked.
			NewChallengeBubble.SetActive(SoccerCampaignsManager.Instance.CurrentDifficulty == CampaignGlobalData.HighestDifficultySeen && GetSelectedIndex() < GetMaxIndex());
		}
	}
}
