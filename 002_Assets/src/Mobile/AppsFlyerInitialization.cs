/*
 * On Start, passes the configured key and Android package name to the AppsFlyer SDK, then
 * initializes it; an empty package name throws before the app ID is set.
 */
using UnityEngine;

namespace Mobile
{
    public class AppsFlyerInitialization : MonoBehaviour
    {

        public string AppsFlyerKey;
        public string AndroidPackageName;
        public string IOSAppID;

        void Start()
        {
            AppsFlyer.setAppsFlyerKey(AppsFlyerKey);
            if (string.IsNullOrEmpty(AndroidPackageName))
            {
                throw (new System.Exception("[AppsFlyerInitialization] - AndroidPackageName is not specified"));
            }
            else
            {
                AppsFlyer.setAppID(AndroidPackageName);
            }

            AppsFlyer.init("YOUR_DEV_KEY", "AppsFlyerTrackerCallbacks");
        }
    }
}
