using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Data.LiveOps;
using Convert = System.Convert;
using UnityEngine;

/// <summary>
/// The first part of the rank prize panel: the currency amounts of the shown rewards and the
/// older coin and diamond displays. SetupRewards and the display are in LiveOpsRewardDisplay.RewardSetup.cs.
/// </summary>
public partial class LiveOpsRewardDisplay: MonoBehaviour
{
    private List<CurrencyAmount> _currencyRewards = new List<CurrencyAmount>();
    public CurrencyDisplay coins;
    public CurrencyDisplay gems;
}
