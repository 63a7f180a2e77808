/*
 * Switches the clan screen between the player's clan panel, a join panel and a locked panel.
 * PrepareScreen draws the cached state at once, asks ClanPlayFab to reload, and redraws when
 * membership has arrived, and for a clan member also the member list; these listeners remove
 * themselves after one call. Create and join open windows whose return redraws the screen, and a
 * settings change first closes the clan info and creation windows. While the player is in a clan,
 * each redraw also claims any pending card donation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Data.Multiplayer.Clan;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Windows.Clan;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing.MiniJSON;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.UI;

public class ClanScreenController : Assets.Scripts.Screens.PuppetBaseScreenController
{
    [Header("Clan Settings")]
    public GameObject Locked;
    
    public GameObject Join;

    public YourClanController Clan;

    public Button JoinBtn;

    public Button CreateBtn;

    #region -=UnityFunctions=-

    protected override void HideScreen()
    {
        base.HideScreen();
    }

    void OnEnable()
    {
        if (CreateBtn)
        {
            CreateBtn.onClick.AddListener(CreateClan);
        }

        ClanPlayFab.Instance.OnClanSettingChange.AddListener(ClanSettingsChangeResponse);

        if (JoinBtn)
        {
            JoinBtn.onClick.AddListener(JoinClan);
        }
    }
    
    [ContextMenu("Load test clan data")]
    private void TestLoadOtherClan()
    {
        WindowManager.Instance.OpenWindowOnRoot(WindowID.OtherClan, "ClanInfo_TestBlaBla", null, null);
    }

    [ContextMenu("Open Joinable Clan Leaderboards")]
    private void OpenJoinableClanLeaderboards()
    {
        WindowManager.Instance.OpenWindowOnRoot(WindowID.ClanLeaderboard, null, null, null);
    }

    void OnDisable()
    {
        if (CreateBtn)
        {
            CreateBtn.onClick.RemoveListener(CreateClan);
        }
        if (JoinBtn)
        {
            JoinBtn.onClick.RemoveListener(JoinClan);
            // Re-enables the join button so a lock started by JoinClan does not carry over to the
            // next showing if the ReloadJoinBtn coroutine has not finished.
            JoinBtn.interactable = true;
        }
        ClanPlayFab.Instance.OnClanSettingChange.RemoveListener(ClanSettingsChangeResponse);
    }

    private void CreateClan()
    {
        WindowManager.Instance.OpenWindowOnRoot(
            WindowID.CreateClan,
            null,
            ReturnCreateClan,
            null);
        // Creating, joining and being shown as a clan member each mark the first clan tutorial as
        // completed if it has not been played.
        if (!GlobalData.HintsData.ClanTutoria1Played)
        {
            GlobalData.HintsData.TutorialCompleted(new List<string>() { "ClanTutoria1Played" }, true);
        }
    }

    private void JoinClan()
    {
        if (JoinBtn)
        {
            // The button stays locked for 15 seconds through ReloadJoinBtn, so repeated taps
            // cannot reopen the join leaderboard within that time.
            JoinBtn.interactable = false;
            StartCoroutine(ReloadJoinBtn());
        }
        WindowManager.Instance.OpenWindowOnRoot(
            WindowID.ClanLeaderboard,
            "join",
            ReturnCreateClan,
            null);
        if (!GlobalData.HintsData.ClanTutoria1Played)
        {
            GlobalData.HintsData.TutorialCompleted(new List<string>() { "ClanTutoria1Played" }, true);
        }
    }

    private IEnumerator ReloadJoinBtn()
    {
        float time = Time.time;
        // Polls every frame against Time.time, which is scaled time, so a zero timeScale keeps the
        // button locked.
        while (Time.time - time < 15f)
        {
            yield return null;
        }
        JoinBtn.interactable = true;
    }

    private void ClanSettingsChangeResponse(int errorId)
    {
        // Only a zero error id acts: it closes every open clan info or clan creation window and
        // redraws. Any other id leaves the screen unchanged.
        if (errorId == 0)
        {
            foreach (WindowDetail windowDetail in WindowManager.Instance.OpenedWindows)
            {
                if (windowDetail.WindowDefinition.ID == WindowID.ClanInfo ||
                    windowDetail.WindowDefinition.ID == WindowID.CreateClan)
                {
                    windowDetail.WindowController.CloseWindow();
                }
            }
            UpdateVisual();
        }
    }

    #endregion

    public override void HandleBackKeyPress()
    {
        base.HandleBackKeyPress();
        ScreenMgr.ChangeScreen(ScreenUtils.ToStringID(ScreenID.Main));
    }

    /// <summary>
    /// Return callback shared by the create and join windows; it ignores the returned data and
    /// redraws from ClanPlayFab's current state.
    /// </summary>
    private void ReturnCreateClan(WindowReturnData windowReturnData)
    {
        UpdateVisual();
    }

    #region -=InnerLogic=-

    public override void PrepareScreen(object[] list)
    {
        base.PrepareScreen(list);
        UpdateVisual();
        // The listener is added before ReloadClanData is called, so a membership event raised
        // during that call is still caught.
        ClanPlayFab.Instance.OnClanMemebershipLoaded.AddListener(ReloadedMembershipClan);
        ClanPlayFab.Instance.ReloadClanData();
    }

    private void ReloadedMembershipClan()
    {
        ClanPlayFab.Instance.OnClanMemebershipLoaded.RemoveListener(ReloadedMembershipClan);
        // For a clan member, membership alone is not enough: the panel waits for
        // SignalGottenMembers before redrawing. A player outside a clan is redrawn at once.
        if (ClanPlayFab.Instance.Clan != null && ClanPlayFab.Instance.Clan.IsInClan)
        {
            ClanPlayFab.Instance.Clan.SignalGottenMembers.AddListener(ReloadedClan);
        }
        else
        {
            UpdateVisual();
        }
    }

    private void ReloadedClan()
    {
        ClanPlayFab.Instance.Clan.SignalGottenMembers.RemoveListener(ReloadedClan);
        UpdateVisual();
    }
    
    public void UpdateVisual()
    {
        if (Clan == null)
        {
            return;
        }
        if (ClanPlayFab.Instance.Clan != null && ClanPlayFab.Instance.Clan.IsInClan)
        {
            Clan.gameObject.SetActive(true);
            Clan.UpdateVisual();
            Locked.SetActive(false);
            Join.SetActive(false);
            if (!GlobalData.HintsData.ClanTutoria1Played)
            {
                GlobalData.HintsData.TutorialCompleted(new List<string>() { "ClanTutoria1Played" }, true);
            }

            // A claim happens only when more has been donated than claimed. Claimed is set to
            // Donated before the server call, so another redraw while the claim is pending sends
            // no second claim. For example, Donated 5 and Claimed 3 sends one claim and leaves
            // both at 5.
            if (ClanPlayFab.Instance.Clan.LocalDonation != null &&
                ClanPlayFab.Instance.Clan.LocalDonation.Donated > ClanPlayFab.Instance.Clan.LocalDonation.Claimed)
            {
                ClanPlayFab.Instance.Clan.LocalDonation.Claimed = ClanPlayFab.Instance.Clan.LocalDonation.Donated;
                ClanPlayFab.Instance.ClaimDonation(ClaimDonationResult);
            }
        }
        else
        {
            Clan.gameObject.SetActive(false);

            // Outside a clan, players at or above ClanUnlockLevel see the join panel and lower
            // levels see the locked panel. For example, with unlock level 10, level 10 can join
            // and level 9 is locked.
            if (PlayfabManager.Instance.Player.Level >= GlobalData.ClanDefinition.ClanUnlockLevel)
            {
                Locked.SetActive(false);
                Join.SetActive(true);
            }
            else
            {
                Locked.SetActive(true);
                Join.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The result is read only when it is a JSON object. A ClaimedCard object with both ID and Num
    /// adds that many cards of that ID and opens the claimed-cards window. An Expired value of true
    /// clears the local donation, so the claim condition in UpdateVisual no longer matches.
    /// </summary>
    private void ClaimDonationResult(ExecuteCloudScriptResult obj)
    {
        if (obj.FunctionResult is PlayFab.Json.JsonObject)
        {
            PlayFab.Json.JsonObject jsonObject = (PlayFab.Json.JsonObject) obj.FunctionResult;
            if (jsonObject.ContainsKey("ClaimedCard") && jsonObject["ClaimedCard"] is PlayFab.Json.JsonObject)
            {
                PlayFab.Json.JsonObject claimedJO = (PlayFab.Json.JsonObject) jsonObject["ClaimedCard"];
                if (claimedJO.ContainsKey("ID") && claimedJO.ContainsKey("Num"))
                {
                    CardID cardID = claimedJO["ID"].ToString().ToEnum();
                    int count = Convert.ToInt32(claimedJO["Num"]);
                    CardUtils.AddCards(cardID, count, true);
                    WindowManager.Instance.OpenWindowOnRoot(WindowID.ClanClaimDonatedCards,
                        new ClaimDonatedCardsWindowController.ClaimDonatedCardsContext(cardID, count));
                    
                }
            }

            if (jsonObject.ContainsKey("Expired") && (bool) jsonObject["Expired"])
            {
                ClanPlayFab.Instance.Clan.LocalDonation = null;
            }
        }
    }

    #endregion
}
