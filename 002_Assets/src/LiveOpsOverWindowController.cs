/*
 * Shows the player's final placement and rewards for a live-ops event and lets them claim it. The
 * window reads its own entry from the event leaderboard and asks LiveOpsManager for the rewards at
 * that position. It then splits those rewards into currency amounts and a chest, and switches the
 * matching UI objects on or off. It refreshes once in Awake and again whenever the leaderboard
 * signals a refreshed own position, but only while shown, because the listener is added in OnShow
 * and removed in OnHide. Continue reports the position to PlayFab, and the callback then claims
 * the reward locally and closes the window.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Data.LiveOps;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Screens.LiveOps;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Extensions;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LiveOpsOverWindowController : WindowControllerExtended
{
    public GameObject Chest;
    public GameObject Trophy;
    public GameObject NoRewards;
    public Image ChestSprite;
    public CurrencyDisplay CurrencyCoinsDisplay;
    public CurrencyDisplay CurrencyDiamondsDisplay;
    public TextMeshProUGUI EventPoints;
    public TextMeshProUGUI PositionText;
    public Button Continue;

    LeaderboardType _shownLeaderboard = LeaderboardType.LiveOpsEvent;
    /// <summary>
    /// Stops the same listener being added twice on repeated shows. It is set even when no
    /// leaderboard is found, so that case is not retried until the window is hidden.
    /// </summary>
    bool _leaderboardListenersRegistered;

    ChestID _chest;
    List<CurrencyAmount> _currencyRewards = new List<CurrencyAmount>();
    bool _noRews;

    int _position;

    protected override void Awake()
    {
        base.Awake();
        RefreshRewardPosition();
    }

    protected override void OnShow()
    {
        base.OnShow();

        RegisterLeaderboardListeners();
        Continue.onClick.AddListener(OnContinueClick);
    }

    protected override void OnHide()
    {
        base.OnHide();

        UnregisterLeaderboardListeners();
        Continue.onClick.RemoveListener(OnContinueClick);
    }

    void RegisterLeaderboardListeners()
    {
        if (!_leaderboardListenersRegistered)
        {
            var leaderboard = Leaderboards.Instance.GetLeaderboard(_shownLeaderboard);
            if (leaderboard != null)
            {
                leaderboard.SignalOnOwnPositionRefreshed.AddListener(RefreshRewardPosition);
            }
            _leaderboardListenersRegistered = true;
        }
    }

    void UnregisterLeaderboardListeners()
    {
        if (_leaderboardListenersRegistered)
        {
            var leaderboard = Leaderboards.Instance.GetLeaderboard(_shownLeaderboard);
            if (leaderboard != null)
            {
                leaderboard.SignalOnOwnPositionRefreshed.RemoveListener(RefreshRewardPosition);
            }
            _leaderboardListenersRegistered = false;
        }
    }

    void RefreshRewardPosition()
    {
        var leaderboard = Leaderboards.Instance.GetLeaderboard(_shownLeaderboard);
        // Without a leaderboard or an own entry nothing changes, and the previous text and rewards
        // stay on screen.
        if (leaderboard != null && leaderboard.OwnEntry != null)
        {
            // Adds one to the leaderboard's Position. For example, a Position of 0 gives _position
            // 1, which is shown as "#1" and is the only value that passes winner as true and shows
            // the trophy.
            _position = leaderboard.OwnEntry.Position + 1;
            EventPoints.text = LiveOpsManager.Instance.LiveOpsPoints.ToString();
            PositionText.text = "#" + _position;
            SetupRewards(LiveOpsManager.Instance.GetFinalLiveOpsRewardByPosition(_position), _position == 1);
        }
    }

    void SetupRewards(List<LiveOpsReward> rewards, bool winner) 
    {
        // Both are reset so a refresh does not keep rewards from an earlier position.
        _currencyRewards.Clear();
        _chest = default;
        if (rewards != null)
        {
            foreach (var reward in rewards)
            {
                // Reward names found in the currency abbreviation table become currency amounts,
                // with Amount converted to a long. Any other name is read as a chest, and if
                // several are, the last one wins.
                if (Currency.Instance.Abbreviations.TryGetValue(reward.Name, out string current))
                {
                    _currencyRewards.Add(new CurrencyAmount(current.SaveIDtoID(), Convert.ToInt64(reward.Amount)));
                }
                else
                {
                    _chest = reward.Name.ChestStringToID();
                }
            }
            _noRews = false;
        }
        else
        {
            // A null list gives the no-rewards state. An empty list instead counts as having
            // rewards but adds nothing.
            _noRews = true;
        }
        DisplayRewards(winner);
    }

    void DisplayRewards(bool winner)
    {
        NoRewards.SetActive(_noRews);
        Trophy.SetActive(winner);

        // _chest may still be the default value, so the chest object is shown only when GetChest
        // returns something for it.
        var chest = SoccerCurrency.SoccerInstance.GetChest(_chest);
        Chest.SetActive(chest != null);
        if (chest != null)
        {
            ChestSprite.sprite = chest.ChestClosedIcon;
        }

        // Only coins and diamonds have a display, so other currency ids are skipped.
        foreach (var amount in _currencyRewards)
        {
            switch (amount.ID)
            {
                case CurrencyID.Coins:
                    CurrencyCoinsDisplay.SetCurrencyActivated(amount);
                    break;
                case CurrencyID.Diamonds:
                    CurrencyDiamondsDisplay.SetCurrencyActivated(amount);
                    break;
            }
        }
    }

    void OnContinueClick()
    {
        // The local claim and the window close happen only in the PlayFab callback, after the
        // claimed position has been sent.
        LiveOpsPlayfab.Instance.UpdateClaimedFinalRewards(_position, UpdateRewards);
    }

    void UpdateRewards()
    {
        LiveOpsManager.Instance.ClaimFinalReward();
        CloseWindow();
    }
}
