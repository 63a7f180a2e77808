// Stand-in for the AppsFlyer SDK (its global AppsFlyer class): the setup calls are logged.
using UnityEngine;

/// <summary>
/// AppsFlyer attribution tracking.
/// </summary>
public class AppsFlyer
{
    public static void setAppsFlyerKey(string key)
    {
        Debug.LogFormat("[AppsFlyer] setAppsFlyerKey {0}", key);
    }

    public static void setAppID(string appleAppId)
    {
        Debug.LogFormat("[AppsFlyer] setAppID {0}", appleAppId);
    }

    public static void init(string devKey, string callbackObject)
    {
        Debug.LogFormat("[AppsFlyer] init {0} (callbacks to {1})", devKey, callbackObject);
    }
}
