/*
 * Fills a reward panel from a live-ops reward list. Currency names known to Currency's
 * abbreviation table become entries in _currencyRewards, and any other name is read as a chest id.
 * The panel then switches its no-rewards, trophy, currency and chest objects to match, showing
 * coins and diamonds through their own displays.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Data.LiveOps;
using Assets.Scripts.Objects.Chests;
using UnityEngine;
using UnityEngine.UI;

public partial class LiveOpsRewardDisplay : MonoBehaviour
{
    public GameObject Chest;
    public GameObject Trophy;
    public GameObject NoRewards;
    public GameObject CurrencyGO;

    public Image ChestSprite;
    
    public CurrencyDisplay CurrencyCoinsDisplay;
    public CurrencyDisplay CurrencyDiamondsDisplay;

    private ChestID _chest;
    private bool _noRews;
    
    public void SetupRewards(List<LiveOpsReward> rewards, bool winner) 
    {
        // Both are reset first so a second call does not keep rewards from the previous list. When
        // several non-currency names appear, the last one sets the chest.
        _currencyRewards.Clear();
        _chest = default;

        if (rewards != null)
        {
            foreach (var reward in rewards)
            {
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
            // Only a null list counts as no rewards. An empty list shows the currency group with
            // nothing added to it.
            _noRews = true;
        }
        DisplayRewards(winner);
    }

    void DisplayRewards(bool winner)
    {
        // These objects are optional, and Unity's implicit bool check skips any that are
        // unassigned or destroyed.
        if(NoRewards)
            NoRewards.SetActive(_noRews);
        
        if(Trophy)
            Trophy.SetActive(winner);
        
        // The currency group is hidden exactly when the no-rewards object is shown.
        if(CurrencyGO)
            CurrencyGO.SetActive(!_noRews);

        // The sprite is set only for a chest id that GetChest resolves. Otherwise the old sprite
        // stays, but the chest object is hidden.
        var chest = SoccerCurrency.SoccerInstance.GetChest(_chest);
        if (chest != null)
        {
            ChestSprite.sprite = chest.ChestClosedIcon;
        }
        
        if(Chest)
            Chest.SetActive(chest != null);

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
}
