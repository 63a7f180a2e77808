/*
 * Shows one live-ops points milestone reward and lets the player claim it. Setup records the
 * reward index and points threshold. Once the player's points reach the threshold, it shows the
 * crown and claim button; otherwise it shows progress text if this is the next milestone. It sorts
 * each reward into currency amounts or a chest. Unless the reward is already claimed, the display
 * then shows a chest icon with currencies on the chest displays, or currencies alone. Claiming
 * goes through the server helper, whose callback switches to the claimed look and records the
 * claim locally.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Data.LiveOps;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Screens.LiveOps;
using Assets.Scripts.Windows;
using I2.Loc;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Convert = System.Convert;

public class LiveOpsRewardController : MonoBehaviour
{
    /// <summary>
    /// Appended to by Setup; nothing here clears it.
    /// </summary>
    private List<CurrencyAmount> _currencyRewards = new List<CurrencyAmount>();

    public CurrencyDisplay CurrencyCoinsDisplay;
    public CurrencyDisplay CurrencyDiamondsDisplay;
    public CurrencyDisplay ChestCoinsDisplay;
    public CurrencyDisplay ChestDiamondsDisplay;

    public GameObject ChestGO;
    public Image ChestSprite;

    public GameObject CrownGO;
    public TextMeshProUGUI CrownPts;

    public GameObject RewardClaimed;
    public GameObject RewardNotClaimed;
    public GameObject MysteryReward;

    public Button ClaimBtn;
    public TextMeshProUGUI Checkpoints;

    /// <summary>
    /// Only the last chest reward in an entry is kept.
    /// </summary>
    private ChestID _chest;
    private int _index;
    private int _points;

    private void OnEnable()
    {
        ClaimBtn.onClick.AddListener(ClaimReward);
    }

    private void OnDisable()
    {
        ClaimBtn.onClick.RemoveListener(ClaimReward);
    }

    public void Setup(LiveOpsRewardEntry entry, int index)
    {
        _index = index;

        _points = entry.Points;
        Checkpoints.text = _points.ToString();

        if (LiveOpsManager.Instance.LiveOpsPoints >= entry.Points)
        {
            CrownGO.SetActive(true);
            ClaimBtn.gameObject.SetActive(true);
        }
        else
        {
            if (LiveOpsManager.Instance.GetNextRewardPointValue() == entry.Points)
            {
                // Only the milestone equal to the next reward value gets the current points
                // prefix, e.g. 120 points gives "120 / ".
                CrownPts.text = LiveOpsManager.Instance.LiveOpsPoints + " / ";
            }
            ClaimBtn.gameObject.SetActive(false);
        }

        foreach (LiveOpsReward r in entry.Rewards)
        {
            // Names found in the currency abbreviation table become currency amounts, and any
            // other name is parsed as a chest ID.
            if (Currency.Instance.Abbreviations.TryGetValue(r.Name, out string currency))
            {
                _currencyRewards.Add(new CurrencyAmount(CurrencyUtils.SaveIDtoID(currency),Convert.ToInt64(r.Amount)));
            }
            else // is chest
            {
                _chest = ChestIDUtils.ChestStringToID(r.Name);
            }
        }

        DisplayRewards();
    }

    private void DisplayRewards()
    {
        if (!LiveOpsManager.Instance.IsRewardClaimed(_index))
        {
            // When this lookup returns null, the currencies go to the standalone displays instead
            // of the chest ones.
            Chest ch = SoccerCurrency.SoccerInstance.GetChest(_chest);
            if (ch != null)
            {
                ChestGO.SetActive(true);
                ChestSprite.sprite = ch.ChestClosedIcon;
            }

            foreach (CurrencyAmount c in _currencyRewards)
            {
                // Currencies other than coins and diamonds are not shown.
                switch (c.ID)
                {
                    case CurrencyID.Coins:

                        if (ch != null)
                        {
                            ChestCoinsDisplay.SetCurrencyActivated(c);
                        }
                        else
                        {
                            CurrencyCoinsDisplay.SetCurrencyActivated(c);
                        }

                        break;
                    case CurrencyID.Diamonds:

                        if (ch != null)
                        {
                            ChestDiamondsDisplay.SetCurrencyActivated(c);
                        }
                        else
                        {
                            CurrencyDiamondsDisplay.SetCurrencyActivated(c);
                        }

                        break;
                
                }
            }

            SetRewardActive(true);
        }
        else
        {
            SetRewardActive(false);
        }
    }

    public void ClaimReward()
    {
        // Passes the claim index to the server helper; local state changes only when the callback
        // runs.
        LiveOpsPlayfab.Instance.UpdateClaimedRewards(_index, OnClaimedWndClosed);
    }
    
    private void SetRewardActive(bool state)
    {
        // The claimed marker shows the opposite of state, and the unclaimed look is either the
        // mystery panel or the normal one.
        RewardClaimed.SetActive(!state);

        if (ShouldActivateMysteryReward())
        {
            MysteryReward.SetActive(state);
            RewardNotClaimed.SetActive(false);
        }
        else
        {
            MysteryReward.SetActive(false);
            RewardNotClaimed.SetActive(state);
        }
    }

    private bool ShouldActivateMysteryReward()
    {
        // True for the top milestone while the player's points are still below it; with a top
        // value of 500 and 300 points, the 500 reward shows as a mystery.
        return LiveOpsManager.Instance.LiveOpsPoints <
               LiveOpsManager.Instance.GetHighestRewardPointValue()
               && _points == LiveOpsManager.Instance.GetHighestRewardPointValue();
    }

    private void OnClaimedWndClosed()
    {
        UpdateState();
    }

    private void UpdateState()
    {
        SetRewardActive(false);
        LiveOpsManager.Instance.AddClaimedReward(_index);
    }
}
