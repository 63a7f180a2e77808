/*
 * Fills the clan panel from ClanPlayFab.Instance.Clan: badge, name, member count, crowns,
 * owner-only application controls, chat visibility and a faction background. Its buttons open clan
 * windows, and the info, requests, donations and chat windows return to ReturnFromWindow. That
 * callback redraws at once, or, when the clan is marked dirty, refetches the clan and redraws once
 * the member list signal fires. UpdateVisual reads the clan without a null check, so it expects to
 * run only while the player is in a clan, as ClanScreenController calls it.
 */
using System.Collections.Generic;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Data.Multiplayer.Clan;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Playfab;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class YourClanController : MonoBehaviour
{
    public BadgeShow Badge;
    public TextMeshProUGUI TextClanName;
    public DaytimeLightingChange LightingChange;
    public TextMeshProUGUI TextMemberNumbers;
    public Button ButtonInfo;
    public Button ButtonInviteRequests;
    public Button ButtonLeaderboard;
    public Button ButtonDonations;
    public Button ButtonChat;
    public GameObject GOMessageAlert;
    public Image ClanBG;
    public TextMeshProUGUI TextApplicationsCount;
    public GameObject GOApplicationsCount;
    public TextMeshProUGUI TextClanCrowns;

    /// <summary>
    /// The instantiated background and the race it was made for, kept so the prefab is rebuilt only
    /// when the faction's race changes.
    /// </summary>
    private GameObject _animatedBG;
    private RaceData _race;
    
    public void UpdateVisual()
    {
        ClanData groupData = ClanPlayFab.Instance.Clan;
        if (Badge)
        {
            Badge.SetupFlagFromHash(groupData.FlagData);
        }

        if (TextClanName)
        {
            TextClanName.text = groupData.ClanName;
        }

        if (LightingChange)
        {
            LightingChange.UpdateColors();
        }

        if (TextMemberNumbers)
        {
            // Shows current over maximum members, for example 12/30.
            TextMemberNumbers.text = groupData.Members.Count + "/" + groupData.MaxMembers;
        }
        
        // Only the clan owner, matched by PlayFab id, sees the invite requests button; others have
        // it hidden. For the owner, the count badge shows only when at least one application
        // exists.
        if (groupData.Owner == PlayfabManager.Instance.PlayfabId)
        {
            if(ButtonInviteRequests != null) ButtonInviteRequests.gameObject.SetActive(true);
            bool GotMes = ClanPlayFab.Instance.Clan.Applications != null &&
                          ClanPlayFab.Instance.Clan.Applications.Count > 0;
            if (GOApplicationsCount != null)
            {
                GOApplicationsCount.SetActive(GotMes);
            }
            
            if (GotMes)
            {
                if (TextApplicationsCount)
                {
                    TextApplicationsCount.text = ClanPlayFab.Instance.Clan.Applications.Count.ToString();
                }
            }
        }
        else
        {
            if(ButtonInviteRequests != null) ButtonInviteRequests.gameObject.SetActive(false);
        }

        if (TextClanCrowns)
        {
            TextClanCrowns.text = groupData.ClanCrowns.ToString();
        }

        if (ButtonChat)
        {
            ButtonChat.gameObject.SetActive(ClanPlayFab.Instance.IsAviableChat);

            if (GOMessageAlert)
            {
                // The message alert is updated only when a chat button is assigned.
                GOMessageAlert.gameObject.SetActive(ClanPlayFab.Instance.NewClanMessage);
            }
        }

        if (ClanBG)
        {
            RaceData rd = LeveledCardPresets.Instance.GetRaceData(groupData.Faction);
            if (rd != null && rd.ClanBackgroundPrefab != null)
            {
                // A background is built only when none exists yet or the race differs from the
                // last one. The old instance is destroyed first, so one background at a time sits
                // under ClanBG. A missing race entry or prefab logs an error and leaves any
                // existing background in place.
                if (_race == null || rd.Race != _race.Race)
                {
                    if (_animatedBG != null)
                    {
                        Destroy(_animatedBG);
                        _animatedBG = null;
                    }

                    _race = rd;
                    _animatedBG = Instantiate(rd.ClanBackgroundPrefab, ClanBG.transform);
                }
            }
            else
            {
                Debug.LogError("Not set backgroun for clan faction index: " + groupData.Faction);
            }
        }
    }

    private void OnEnable()
    {
        if (ButtonInfo)
        {
            ButtonInfo.onClick.AddListener(OnInfoButtonClicked);
        }

        if (ButtonInviteRequests)
        {
            ButtonInviteRequests.onClick.AddListener(OnInviteRequests);
        }

        if (ButtonLeaderboard)
        {
            ButtonLeaderboard.onClick.AddListener(OnLeaderboardClicked);
        }

        if (ButtonDonations)
        {
            ButtonDonations.onClick.AddListener(OnDonationClicked);
        }
        if (ButtonChat)
        {
            ButtonChat.onClick.AddListener(OnChatClick);
        }
    }

    private void OnDisable()
    {
        if (ButtonInfo)
        {
            ButtonInfo.onClick.RemoveListener(OnInfoButtonClicked);
        }
        if (ButtonInviteRequests)
        {
            ButtonInviteRequests.onClick.RemoveListener(OnInviteRequests);
        }
        if (ButtonLeaderboard)
        {
            ButtonLeaderboard.onClick.RemoveListener(OnLeaderboardClicked);
        }
        if (ButtonDonations)
        {
            ButtonDonations.onClick.RemoveListener(OnDonationClicked);
        }
        if (ButtonChat)
        {
            ButtonChat.onClick.RemoveListener(OnChatClick);
        }
    }

    private void OnInfoButtonClicked()
    {
        WindowManager.Instance.OpenWindowOnRoot(WindowID.ClanInfo, ClanPlayFab.Instance.Clan, ReturnFromWindow);
    }

    private void OnInviteRequests()
    {
        WindowManager.Instance.OpenWindowOnRoot(WindowID.ClanMemberRequest, ClanPlayFab.Instance.Clan,
            ReturnFromWindow);
    }
    
    private void OnDonationClicked()
    {
        WindowManager.Instance.OpenWindowOnRoot(WindowID.ClanCardDonations, null, ReturnFromWindow);
    }

    private void ReturnFromWindow(WindowReturnData windowReturnData)
    {
        // A dirty clan is refetched by its id and redrawn when SignalGottenMembers fires;
        // ReloadedClan removes its own listener, so each refetch redraws once. A clean clan is
        // redrawn straight away.
        if (ClanPlayFab.Instance.Clan.Dirty)
        {
            ClanPlayFab.Instance.GetClan(ClanPlayFab.Instance.Clan.ClanID, null);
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

    #region -=GUI=-

    private void OnLeaderboardClicked()
    {
        // The leaderboard opens without a return callback, so closing it does not redraw this
        // panel.
        WindowManager.Instance.OpenWindowOnRoot(WindowID.ClanLeaderboard, null, null, null);
    }

    private void OnChatClick()
    {
        WindowManager.Instance.OpenWindowOnRoot(WindowID.ClanChat, null, ReturnFromWindow);
    }

    /// <summary>
    /// Waits 15 seconds of scaled time, then makes the leaderboard button interactable again.
    /// </summary>
    private System.Collections.IEnumerator ReloadLeaderboardbutton()
    {
        yield return new WaitForSeconds(15f);
        ButtonLeaderboard.interactable = true;
    }

    #endregion
}
