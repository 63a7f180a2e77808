namespace DorlaVia.Adverts.AdMob
{
    using GoogleMobileAds.Api;
    using UnityEngine;

    public class AdMobAdverts : AAdverts
    {
        public bool InitializeAds = false;

        public string AndroidAppID;
        public string IOSAppID;

        [Space(10)]
        public string[] TestDeviceIds;

        public static AdRequest AdRequest;

        protected override void Awake()
        {
            base.Awake();

            if (!InitializeAds)
                return;

            string appId = "unexpected_platform";
#if UNITY_ANDROID
            appId = AndroidAppID;
#elif UNITY_IPHONE
            appId = IOSAppID;
#endif
            MobileAds.Initialize(appId);

            AdRequest.Builder adRequestBuilder = new AdRequest.Builder();

            if (TestDeviceIds != null && TestDeviceIds.Length > 0)
            {
                for (int i = 0; i < TestDeviceIds.Length; i++)
                {
                    adRequestBuilder.AddTestDevice(TestDeviceIds[i]);
                }
            }

            AdRequest = adRequestBuilder.Build();
        }
    }
}
