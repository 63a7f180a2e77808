/*
 * Grants a special-offer bundle as a purchase reward, set up as a Unity asset. Starting a purchase
 * saves and expires the special offer timer, and a failed purchase resumes it. ApplyRewardTime
 * picks whether the unvalidated-completion hook or the validation hook grants the reward; the
 * other one returns false. Granting adds the bundle's currencies, records the product, saves, and
 * may open a window.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Data.GlobalData;

using DorlaVia.Purchasing;
using DorlaVia.Server.Playfab;
using DorlaVia.View.Window;
using DorlaVia.Utils;
using DorlaVia.Saving;


using UnityEngine;
using UnityEngine.Purchasing;
using DorlaVia;
using Assets.Scripts.Data.Offers;

namespace Assets.Scripts.Mobile.Purchasing
{
  [CreateAssetMenu(fileName = "AutoSpecialOfferReward", menuName = "DorlaVia/Mobile/Purchasing/AutoSpecialOfferReward")] 
  public class PlayfabAutoSpecialOfferReward : APurchaseReward
  {
    /// <summary>
    /// IMMEDIATELY grants on unvalidated completion, VALIDATION waits for validation; any other
    /// value grants in neither hook.
    /// </summary>
    public RewardingMethod ApplyRewardTime = RewardingMethod.IMMEDIATELY;
    public bool OpenRewardWindowAfterPurchase = true;
        
    #region IPurchaseReward Interface

    
    public override void OnPurchaseInitiated(string productID)
    {
      base.OnPurchaseInitiated(productID);
      
      //It prevents the payload to be send twice, if paused and resync while waiting for confirmation
      PlayfabManager.Instance.PreventNextResyncOnUnpause();
      // The timer state is saved before the timer is expired, and OnPurchaseFailed later calls
      // ResumeTimer.
      OfferManager.SpecialOfferTimerRef.SaveTimerState();
      OfferManager.SpecialOfferTimerRef.ExpireTimer();
      
    }

    public override void OnPurchaseFailed(Product product)
    {
      base.OnPurchaseFailed(product);
      if (OfferManager.SpecialOfferTimerRef != null) OfferManager.SpecialOfferTimerRef.ResumeTimer();
    }

    public override bool OnPurchaseCompleteUnvalidated(Product product)
    {
      if (ApplyRewardTime == RewardingMethod.IMMEDIATELY) return ApplyReward(product);
      return false;
    }

    public override bool OnPurchaseValidated(Product product)
    {
      if (ApplyRewardTime == RewardingMethod.VALIDATION) return ApplyReward(product);
      return false;
    }
    #endregion
    
    public bool ApplyReward(Product product)
    {
      var productID = product.definition.id;
      PlayfabManager.Instance.OnPurchaseMade.Dispatch(productID);

      var bundleInfo = Assets.Scripts.Core.Dough.Currency.Instance.GetBundleInfo(productID);
      
      for (int j = 0; j < bundleInfo.ContentCurrencies.Count; j++)
      {
        var key = bundleInfo.ContentCurrencies[j];
        // Null entries are skipped here, but the window below still receives the full list, nulls
        // included.
        if(key != null) Assets.Scripts.Core.Dough.Currency.Instance.AddCurrencyLocal(key);
      }
      
      OfferManager.Instance.AddLastBoughtTimestamp(true);
      Data.GlobalData.ApplicationData.BoughtOffersList.Add(productID);
      // Persists the bought-offer entry added just above.
      Data.GlobalData.ApplicationDS.Save();

      if (OpenRewardWindowAfterPurchase)
        WindowManager.Instance.OpenWindowOnRoot(WindowID.BoughtCurrency, bundleInfo.ContentCurrencies);
      // True tells the caller the reward was applied.
      return true;
    }
  }
}
