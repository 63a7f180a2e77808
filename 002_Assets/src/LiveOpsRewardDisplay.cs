using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Data.LiveOps;
using Convert = System.Convert;
using UnityEngine;

/// <summary>
/// Shows only coin and diamond amounts for a reward list; chests and other names are ignored.
/// </summary>
public class LiveOpsRewardDisplay: MonoBehaviour
{
    private List<CurrencyAmount> _currencyRewards = new List<CurrencyAmount>();
    public CurrencyDisplay coins;
    public CurrencyDisplay gems;

    /// <summary>
    /// rewards must not be null, because the loop enumerates it directly; isLastReward is passed on
    /// but not used by the display.
    /// </summary>
    public void SetupRewards(List<LiveOpsReward> rewards, bool isLastReward)
    {
        // Cleared first so a pooled instance reused for another tier does not keep old amounts.
        _currencyRewards.Clear();

        foreach (LiveOpsReward r in rewards)
        {
            if (Currency.Instance.Abbreviations.TryGetValue(r.Name, out string currency))
            {
                _currencyRewards.Add(new CurrencyAmount(CurrencyUtils.SaveIDtoID(currency),Convert.ToInt64(r.Amount)));
            }
        }

        DisplayRewards(isLastReward);
    }
    private void DisplayRewards(bool isLastReward)
    {
        foreach (CurrencyAmount c in _currencyRewards)
        {
            switch (c.ID)
            {
                case CurrencyID.Coins:
                    coins.SetCurrencyActivated(c);
                    break;
                case CurrencyID.Diamonds:
                    gems.SetCurrencyActivated(c);
                    break;
            }
        }
    }
}
