/*
 * Ad adapter readiness states, numbered 0 and 1.
 */
namespace GoogleMobileAds.Api {
    public enum AdapterState {

        NotReady = 0,

        Ready = 1,
    }
}
