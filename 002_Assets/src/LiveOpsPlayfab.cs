/*
 * Links live-ops event code to PlayFab cloud scripts and keeps LiveOpsManager's state up to date.
 * Awake registers one instance and subscribes to PlayfabManager signals. FillTitleData only caches
 * the "LiveOpsRewards" title data; it is parsed when the "LiveOpsData" read-only record arrives,
 * so title data received after that is stored but not parsed on this path. The pre-match call
 * clears the stored mission result, and only a successful post-match call sets it again. Each
 * reward claim starts a ClaimLiveOpsRewardsOperation, which opens chests, then shows currency,
 * then calls the caller's callback.
 */
using System;
using System.Collections.Generic;
using DorlaVia.Saving;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using strange.extensions.signal.impl;
using UnityEngine;
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data.LiveOps;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Screens.LiveOps;
using Currency = Assets.Scripts.Core.Dough.Currency;

public class LiveOpsPlayfab : PlayfabController
{
  private static readonly string[] _titleDataKeys = new string[0];
  /// <summary>
  /// Replaced on each claim call and cleared when a claim fails.
  /// </summary>
  private ClaimLiveOpsRewardsOperation _operation;
  /// <summary>
  /// Raw JSON of the "LiveOpsRewards" title data, kept until ParseLiveOpsRews reads it.
  /// </summary>
  private string _titleData;
  /// <summary>
  /// Set by the first Awake; any later component of this type destroys itself.
  /// </summary>
  public static LiveOpsPlayfab Instance;
  /// <summary>
  /// Dispatched at the start of PreMatchResultReceived, before the result is read or checked.
  /// </summary>
  public Signal PreMatchDataReceived = new Signal();

  /// <summary>
  /// Sends the amount, mission index and deck. The success callback is empty, so only errors lead
  /// to any action, through OnApiError.
  /// </summary>
  public void UpdateMedalsAndPoints(int amount, int missionIndex, List<string> Deck)
    {
      PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
      {
        FunctionName = "LiveOpsUpdateMedalsAndPoints",
        FunctionParameter = new
        {
          amount = amount,
          missionIndex = missionIndex,
          deck = Deck
        },
        RevisionSelection = new CloudScriptRevisionOption?(Singleton<PlayfabManager>.Instance.CloudScriptRevision),
        GeneratePlayStreamEvent = new bool?(true)
      }, new Action<ExecuteCloudScriptResult>(LiveOpsUpdateMedalsAndPointsCallBack), new Action<PlayFabError>(OnApiError));
    }
    public void LiveOpsUpdateMedalsAndPointsCallBack(ExecuteCloudScriptResult callBack)
    {
    }
    public void UpdateUserData()
    {
      PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
      {
        FunctionName = "UpdateLOUserData",
        RevisionSelection = new CloudScriptRevisionOption?(Singleton<PlayfabManager>.Instance.CloudScriptRevision),
        GeneratePlayStreamEvent = new bool?(true)
      }, new Action<ExecuteCloudScriptResult>(this.UpdatedUserDataCallback), new Action<PlayFabError>(OnApiError));
    }
    /// <summary>
    /// Read with JsonUtility. A null result changes nothing; otherwise user data and points are
    /// overwritten, and the EventTicket balance is set to Tickets rather than added to it.
    /// </summary>
    private void UpdatedUserDataCallback(ExecuteCloudScriptResult callBack)
    {
      LiveOpSetupReturn setupReturn = JsonUtility.FromJson<LiveOpSetupReturn>(Convert.ToString(callBack.FunctionResult));
      if(setupReturn == null)
        return;
      Singleton<LiveOpsManager>.Instance.LiveOpsUserData = setupReturn.UserData;
      Singleton<LiveOpsManager>.Instance.LiveOpsPoints = setupReturn.Points;
      Currency.Instance.SetCurrency(CurrencyID.EventTicket, (long) setupReturn.Tickets);
    }
    /// <summary>
    /// The success callback belongs to the new operation object, so it still finishes that claim
    /// even if a later call replaces _operation. The "ClaimReward" overlay shown here is hidden by
    /// the operation's callback or by ClaimedRewardsFail.
    /// </summary>
    public void UpdateClaimedRewards(int index, Action FinishedCallBack)
    {
      this._operation = new ClaimLiveOpsRewardsOperation(FinishedCallBack);
      WindowExt.ShowLoadingOverlay("ClaimReward");
      Assets.Scripts.Playfab.CloudScript.Execute<ClaimedLivedOpsRewards>("ClaimProgressReward", new
      {
        rewardIndex = index
      }, new Action<ClaimedLivedOpsRewards>(this._operation.ClaimedRewardsCallback), new Action<PlayFabError>(this.ClaimedRewardsFail));
    }
    /// <summary>
    /// Same flow as UpdateClaimedRewards, but also sends the event leaderboard's
    /// ProfileConstraints.
    /// </summary>
    public void UpdateClaimedFinalRewards(int index, Action FinishedCallBack)
    {
      this._operation = new ClaimLiveOpsRewardsOperation(FinishedCallBack);
      WindowExt.ShowLoadingOverlay("ClaimReward");
      Leaderboard leaderboard = Leaderboards.Instance.GetLeaderboard(LeaderboardType.LiveOpsEvent);
      Assets.Scripts.Playfab.CloudScript.Execute<ClaimedLivedOpsRewards>("ClaimFinalReward", new
      {
        rewardIndex = index,
        profileConstraints = leaderboard.ProfileConstraints
      }, new Action<ClaimedLivedOpsRewards>(this._operation.ClaimedRewardsCallback), new Action<PlayFabError>(this.ClaimedRewardsFail));
    }
    private void ClaimedRewardsCallback(ExecuteCloudScriptResult callBack)
    {
    }
    /// <summary>
    /// On failure FinishedCallBack is never called; only the operation reference and the overlay
    /// are cleared.
    /// </summary>
    private void ClaimedRewardsFail(PlayFabError error)
    {
      this._operation = null;
      WindowExt.HideLoadingOverlay("ClaimReward");
    }
    /// <summary>
    /// Destroy(this) removes only this component, and the early return keeps the duplicate from
    /// subscribing to the manager's signals.
    /// </summary>
    private void Awake()
    {
      if(LiveOpsPlayfab.Instance != null)
      {
        Destroy(this);
        return;
      }
      LiveOpsPlayfab.Instance = this;
      Singleton<PlayfabManager>.Instance.SignalGetCombinedData.AddListener(new Action(this.FillCombinedData));
      Singleton<PlayfabManager>.Instance.SignalParseData.AddListener(new Action<Dictionary<string, UserDataRecord>>(this.FillROData));
      Singleton<PlayfabManager>.Instance.SignalParseTitleData.AddListener(new Action<Dictionary<string, string>>(this.FillTitleData));
    }
    /// <summary>
    /// Ignores checker and passes a LiveOpsPlayfab from this GameObject to the base, adding one if
    /// GetComponent finds none.
    /// </summary>
    public override void HandleResult<T>(T checker, ExecuteCloudScriptResult result)
    {
      LiveOpsPlayfab component = this.GetComponent<LiveOpsPlayfab>() ?? this.gameObject.AddComponent<LiveOpsPlayfab>();
      base.HandleResult<LiveOpsPlayfab>(component, result);
    }
    /// <summary>
    /// Assigns PlayfabManager a new request whose user, read-only and statistic lists are empty.
    /// The title keys come from _titleDataKeys, which is also empty.
    /// </summary>
    private void FillCombinedData()
    {
      Singleton<PlayfabManager>.Instance.InfoRequestParam = new GetPlayerCombinedInfoRequestParams()
      {
        UserDataKeys = new List<string>(),
        TitleDataKeys = new List<string>(LiveOpsPlayfab._titleDataKeys),
        UserReadOnlyDataKeys = new List<string>(),
        PlayerStatisticNames = new List<string>()
      };
    }
    /// <summary>
    /// Does nothing unless the "LiveOpsData" key is present.
    /// </summary>
    private void FillROData(Dictionary<string, UserDataRecord> data)
    {
      if(!data.ContainsKey("LiveOpsData"))
        return;
      this.ParseLiveOpsROData(data["LiveOpsData"].Value);
    }
    /// <summary>
    /// Reward parsing runs straight after this, so it sees the new current event together with
    /// whatever title data is cached now.
    /// </summary>
    private void ParseLiveOpsROData(string data)
    {
      Singleton<LiveOpsManager>.Instance.LiveOpsUserData = JsonWrapper.DeserializeObject<LiveOpsUserData>(data);
      this.ParseLiveOpsRews();
    }
    private void FillTitleData(Dictionary<string, string> data)
    {
      if(!data.ContainsKey("LiveOpsRewards"))
        return;
      this._titleData = data["LiveOpsRewards"];
    }
    /// <summary>
    /// Does nothing without a current event or title data. Title data that starts with '[' is a list of reward
    /// sets chosen by tier. Anything else is parsed as a single set.
    /// </summary>
    private void ParseLiveOpsRews()
    {
      if(Singleton<LiveOpsManager>.Instance.LiveOpsUserData?.CurrentEvent == null || this._titleData == null)
        return;
      if(this._titleData.StartsWith("["))
      {
        try
        {
          // Only JsonSerializationException is caught here; other exception types propagate to the
          // caller.
          List<LiveOpsRewards> liveOpsRewardsList = JsonNetDataStorageUtils.Deserialize<List<LiveOpsRewards>>(this._titleData);
          string eventTier = Singleton<LiveOpsManager>.Instance.LiveOpsUserData.CurrentEvent.EventTier;
          // The loop does not break, so when several sets list the tier, the last one wins.
          // Example: sets A{x} and B{x,y} with tier x select B.
          foreach(LiveOpsRewards current in liveOpsRewardsList)
          {
            if(current.Tiers.Contains(eventTier))
              Singleton<LiveOpsManager>.Instance.LiveOpsRewards = current;
          }
          // This null check also sees a value set earlier, by a previous parse or a pre-match
          // result, so with no tier match that earlier set stays in place.
          if(Singleton<LiveOpsManager>.Instance.LiveOpsRewards == null)
            Singleton<LiveOpsManager>.Instance.LiveOpsRewards = liveOpsRewardsList[0];
        }
        catch(JsonSerializationException ex)
        {
          Debug.LogError("Failed parse LiveOpsRewards, maybe use old definition of rewards, message: " + ex.Message);
        }
      }
      else
      {
        try
        {
          Singleton<LiveOpsManager>.Instance.LiveOpsRewards = JsonNetDataStorageUtils.Deserialize<LiveOpsRewards>(this._titleData);
        }
        catch(JsonSerializationException ex)
        {
          Debug.LogError("Failed parse LiveOpsReward, message: " + ex.Message);
        }
      }
    }
    /// <summary>
    /// Its result goes to PreMatchResultReceived, which decides whether the match starts.
    /// </summary>
    public void SendPreMatchData(int MissionIndex, List<string> Deck)
    {
      PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
      {
        FunctionName = "LiveOpsEnterMission",
        FunctionParameter = new
        {
          MissionIndex = MissionIndex,
          Deck = Deck
        },
        RevisionSelection = new CloudScriptRevisionOption?(Singleton<PlayfabManager>.Instance.CloudScriptRevision),
        GeneratePlayStreamEvent = new bool?(true)
      }, new Action<ExecuteCloudScriptResult>(this.PreMatchResultReceived), new Action<PlayFabError>(OnApiError));
    }
    /// <summary>
    /// Clears ServerDataLoaded and MissionResultData before parsing, so stale post-match data is
    /// gone even when entry fails. Server rewards replace the current set only when both the
    /// progress and final lists are non-empty. On failure only the "LoadingLevel" overlay is
    /// hidden, and StartMatchChecked is not called.
    /// </summary>
    public void PreMatchResultReceived(ExecuteCloudScriptResult callBack)
    {
      this.PreMatchDataReceived.Dispatch();
      Singleton<LiveOpsManager>.Instance.ServerDataLoaded = false;
      Singleton<LiveOpsManager>.Instance.MissionResultData = null;
      LiveOpsEnterMissionResult opsEnterMissionResult = JsonUtility.FromJson<LiveOpsEnterMissionResult>(Convert.ToString(callBack.FunctionResult));
      if(opsEnterMissionResult.Success)
      {
        if(opsEnterMissionResult.LiveOpsRewards != null && opsEnterMissionResult.LiveOpsRewards.ProgressRewards.Count > 0 && opsEnterMissionResult.LiveOpsRewards.FinalRewards.Count > 0)
          Singleton<LiveOpsManager>.Instance.LiveOpsRewards = opsEnterMissionResult.LiveOpsRewards;
        Singleton<LiveOpsManager>.Instance.StartMatchChecked();
      }
      else
        WindowExt.HideLoadingOverlay("LoadingLevel");
    }
    public void SendPostMatchData(int MissionIndex, int NumLostCards, List<CardID> AliveCards)
    {
      PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
      {
        FunctionName = "LiveOpsFinishMission",
        FunctionParameter = new
        {
          MissionIndex = MissionIndex,
          NumLostCards = NumLostCards,
          AliveCards = AliveCards
        },
        RevisionSelection = new CloudScriptRevisionOption?(Singleton<PlayfabManager>.Instance.CloudScriptRevision),
        GeneratePlayStreamEvent = new bool?(true)
      }, new Action<ExecuteCloudScriptResult>(this.PostMatchResultReceived), new Action<PlayFabError>(OnApiError));
    }
    /// <summary>
    /// When Success is false, ServerDataLoaded stays false and MissionResultData stays null, as set
    /// by PreMatchResultReceived.
    /// </summary>
    public void PostMatchResultReceived(ExecuteCloudScriptResult callBack)
    {
      LiveOpsFinishMissionResult objectToPopulate = JsonWrapper.DeserializeObject<LiveOpsFinishMissionResult>(Convert.ToString(callBack.FunctionResult));
      if(!objectToPopulate.Success)
        return;
      Singleton<LiveOpsManager>.Instance.ServerDataLoaded = true;
      Singleton<LiveOpsManager>.Instance.MissionResultData = objectToPopulate;
    }
}
/// <summary>
/// Result of a claim cloud script: a count, the currency balance changes and the chest IDs to open.
/// </summary>
internal class ClaimedLivedOpsRewards
{
  public int Count;
  public List<ModifyUserVirtualCurrencyResult> CurrencyRewards;
  public List<string> ChestRewards;
}
/// <summary>
/// Claims one server result step by step. Each chest's window callback re-enters ClaimNextReward,
/// so chests open one at a time in list order. Currency follows in a single window, then the
/// finished callback runs. The received lists are used up in place.
/// </summary>
internal class ClaimLiveOpsRewardsOperation
{
  private ClaimedLivedOpsRewards _rewardsToClaim;
  private Action _allRewardsClaimed;
  private List<CurrencyAmount> _currencyRewards;
  public ClaimLiveOpsRewardsOperation()
    {
    }
    public ClaimLiveOpsRewardsOperation(Action finishedCallBack)
    {
      this._allRewardsClaimed = finishedCallBack;
    }
    /// <summary>
    /// A null result or a zero Count skips claiming, so the finished callback never runs. The
    /// overlay is hidden in both cases, after the first claim step has started.
    /// </summary>
    public void ClaimedRewardsCallback(ClaimedLivedOpsRewards rewards)
    {
      if(rewards != null && rewards.Count > 0)
      {
        this._rewardsToClaim = rewards;
        this.ClaimNextReward(null);
      }
      WindowExt.HideLoadingOverlay("ClaimReward");
    }
    /// <summary>
    /// Example: two chests and one currency change lead to chest 0, chest 1, the currency window,
    /// ClaimedCurrency, and then the final branch. CurrencyRewards is cleared before the window
    /// opens, so re-entering this method reaches that final branch.
    /// </summary>
    private void ClaimNextReward(WindowReturnData data = null)
    {
      if(this._rewardsToClaim.ChestRewards.Count > 0)
      {
        string chestID = this._rewardsToClaim.ChestRewards[0];
        this._rewardsToClaim.ChestRewards.RemoveAt(0);
        Singleton<PlayfabManager>.Instance.ClaimChestLocal(chestID, new Action<WindowReturnData>(this.ClaimNextReward));
      }
      else if(this._rewardsToClaim.CurrencyRewards.Count > 0)
      {
        this._currencyRewards = new List<CurrencyAmount>();
        foreach(ModifyUserVirtualCurrencyResult currencyReward in this._rewardsToClaim.CurrencyRewards)
        {
          CurrencyID currencyId = Currency.Instance.AbbreviationToCurrencyID[currencyReward.VirtualCurrency];
          int balanceChange = currencyReward.BalanceChange;
          this._currencyRewards.Add(new CurrencyAmount(currencyId, (long) balanceChange));
        }
        this._rewardsToClaim.CurrencyRewards.Clear();
        if(this._currencyRewards.Count <= 0)
          return;
        Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.BoughtCurrency, this._currencyRewards, new Action<WindowReturnData>(this.ClaimedCurrency));
      }
      else
      {
        if(this._allRewardsClaimed == null)
          return;
        this._allRewardsClaimed();
      }
    }
    /// <summary>
    /// Runs when the currency window closes; it credits every amount locally, then continues with
    /// ClaimNextReward.
    /// </summary>
    private void ClaimedCurrency(WindowReturnData obj)
    {
      foreach(CurrencyAmount currencyReward in this._currencyRewards)
      {
        Currency.Instance.AddCurrencyLocal(currencyReward);
      }
      this.ClaimNextReward(null);
    }
}
