/*
 * Contract for a campaign season. It holds an ID, a name and a reward list, and an ordered set of
 * matches reached by index or by ID, with AddMatch creating new ones. It also has unlock and
 * completion flags and a change callback.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Reward;
using System;
using System.Collections.Generic;
namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.Season
{
  public interface ISeasonSO
  {

    string ID { get; set; }
    string Name { get; set; }
    List<SeasonRewardSO> Rewards { get; }
    ASeasonMatchSO AddMatch();
    ASeasonMatchSO GetMatch(int index);
    ASeasonMatchSO GetMatch(string matchID);
    int GetMatchCount();
    bool Unlocked { get; set; }
    bool Completed { get; set; }
    Action<CampaignSOChangeType> OnChangeEvent { get; set; }

    void WriteDefaults();

    int NumOfUnlockedStars();

    SeasonRewardSO GetRewardClaimed(string id);

    /// <summary>
    /// Hands the reward back through the out parameter beside a bool result, where GetRewardClaimed
    /// returns it directly.
    /// </summary>
    bool GetOrAddRewardClaimed(string id, out SeasonRewardSO seasonRewardSO);
  }
}
