/*
 * Base for after-match windows; it keeps the match result and decides when an interstitial ad may
 * be requested.
 */
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.Adverts;
using DorlaVia.Utils;

namespace Assets.Scripts.Windows
{
    public abstract class AfterLevelBaseController : Extensions.WindowControllerExtended
    {
        protected MatchManager.Result _result;

        protected void ShowAd()
        {
            if (StatsData.MatchesPlayedTotal > Singleton<AAdsManager>.Instance.MatchesPlayedForInterstitial)
            {
                ShowInterstitialIfNotSkipping("AfterLevel");
            }
        }

        protected bool ShowInterstitialIfNotSkipping(string sourceForAnalytics)
        {
            // At zero or below an ad is attempted. A shown ad resets the counter to MaxSkippedAds,
            // say 2, so the next two calls return false and count it down to 0. A failed attempt
            // leaves it unchanged, so the next call tries again.
            if (ApplicationDataTemporary.SkipAd <= 0)
            {
                var result = Singleton<AAdsManager>.Instance.ShowInterstitialIfReady(sourceForAnalytics);

                if (result)
                {
                    ApplicationDataTemporary.SkipAd = ApplicationDataLoaded.MaxSkippedAds;
                }

                return result;
            }

            ApplicationDataTemporary.SkipAd--;

            return false;
        }
    }
}
