/*
 * Compares the star count of one campaign match with a remote value and overwrites the local count
 * when they differ. The value and the check request may arrive in either order: if CheckMatchStars
 * comes first it records a pending check, and the next SetMatchStarsForCheck runs it immediately.
 * Each stored value is checked at most once.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using UnityEngine;

namespace Assets.Scripts.Playfab
{
	public static class MatchStarsChecker
	{
		private static string _seasonID = null;
		private static int _matchIndex = 0;
		private static int _stars = 0;

		private static bool _bSet = false;

		private static bool _bCheckOnceSet = false;

		public static void SetMatchStarsForCheck(string seasonID, int matchIndex, int stars)
		{
			_seasonID = seasonID;
			_matchIndex = matchIndex;
			_stars = stars;
			_bSet = true;

			// A pending request is cleared before running so it fires only once.
			if (_bCheckOnceSet)
			{
				_bCheckOnceSet = false;
				CheckMatchStars();
			}
		}

		public static void CheckMatchStars()
		{
			if (!_bSet)
			{
				_bCheckOnceSet = true;
				return;
			}

			// Cleared before validation, so each set value is used by one check, even one that
			// stops on a bad season or index.
			_bSet = false;

			var season = ACampaignsManager.MainManager.GetSeason(_seasonID);
			if (season == null)
			{
				Debug.LogErrorFormat("Invalid season ID: \"{0}\"", _seasonID);
				return;
			}

			var seasonMatch = season.GetSeasonMatch(_matchIndex);
			if (seasonMatch == null)
			{
				Debug.LogErrorFormat("Invalid match index");
				return;
			}

			// The remote value wins: the local count is overwritten, never the reverse.
			if (seasonMatch.GetNumberOfUnlockedStars() != _stars)
			{
				Debug.LogErrorFormat("Match stars check did not pass! Overwriting... Match at index {0} (indexed from 0) in season '{1}': local stars = {2}, remote stars = {3})", _matchIndex, _seasonID, seasonMatch.GetNumberOfUnlockedStars(), _stars);
				seasonMatch.SetNumberOfUnlockedStars(_stars);
			}
		}

	}
}
