/*
 * PlayFab login method for Android devices. It signs in, links and unlinks using
 * PlayFabSettings.DeviceUniqueIdentifier as the Android device ID. Each result is handed to the
 * shared handlers of APlayfabLoginMethod.
 */
using PlayFab;
using PlayFab.ClientModels;
using DorlaVia.Server.Playfab;
using DorlaVia.View.Window;

namespace Assets.Scripts.Mobile.PlayfabUtils
{
    public class AndroidPlayfabLogin : APlayfabLoginMethod
    {
        /// <summary>
        /// createAccount goes to PlayFab unchanged; with false, an unknown device ID is not given a
        /// new account and the call ends in OnLoginApiError.
        /// </summary>
        protected override void InternalLogin(bool createAccount, WindowDetail parentWindowDetail = null)
        {
            LoginWithAndroidDeviceIDRequest request = new LoginWithAndroidDeviceIDRequest
            {
                TitleId = PlayFabSettings.TitleId,
                CreateAccount = createAccount,
                AndroidDeviceId = PlayFabSettings.DeviceUniqueIdentifier,
                InfoRequestParameters = InfoRequestParam
            };
            
            PlayFabClientAPI.LoginWithAndroidDeviceID(request, OnAndroidLoginSuccess, OnLoginApiError);
        }

        /// <summary>
        /// forceLink is sent as ForceLink, which lets PlayFab move a device ID already linked to
        /// another account onto this one.
        /// </summary>
        protected override void InternalLinkToPlayfabAccount(bool forceLink)
        {
            LinkAndroidDeviceIDRequest request = new LinkAndroidDeviceIDRequest
            {
                AndroidDeviceId = PlayFabSettings.DeviceUniqueIdentifier,
                ForceLink = forceLink
            };
            
            PlayFabClientAPI.LinkAndroidDeviceID(request, OnAndroidLinkResult, OnLinkFailed);
        }

        /// <summary>
        /// Linked only when the account info has a non-empty Android device ID equal to this
        /// device's identifier; a null at any level gives false.
        /// </summary>
        public override bool IsLinkedToPlayfabAccount(UserAccountInfo accountInfo)
        {
            return accountInfo != null && accountInfo.AndroidDeviceInfo != null && !string.IsNullOrEmpty(accountInfo.AndroidDeviceInfo.AndroidDeviceId) &&
                   accountInfo.AndroidDeviceInfo.AndroidDeviceId == PlayFabSettings.DeviceUniqueIdentifier;
        }

        protected override void InternalUnlinkFromPlayfabAccount()
        {
            UnlinkAndroidDeviceIDRequest request = new UnlinkAndroidDeviceIDRequest()
            {
                AndroidDeviceId = PlayFabSettings.DeviceUniqueIdentifier
            };            
            
            PlayFabClientAPI.UnlinkAndroidDeviceID(request, OnAndroidUnlinkResult, OnUnlinkFailed);
        }

        /// <summary>
        /// The login type is recorded and saved before the shared success handler runs.
        /// </summary>
        private void OnAndroidLoginSuccess(LoginResult result)
        {
            Data.GlobalData.ApplicationData.PFLoginType = PlayfabLoginType.AndroidIdLogin.ToStringID();            
            Data.GlobalData.ApplicationDS.Save();
            
            OnLoginSuccess(result);
        }

        /// <summary>
        /// The result payload is not read; link and unlink success go straight to the shared
        /// handlers.
        /// </summary>
        private void OnAndroidLinkResult(LinkAndroidDeviceIDResult result)
        {
            OnLinkResult();
        }

        private void OnAndroidUnlinkResult(UnlinkAndroidDeviceIDResult result)
        {
            OnUnlinkResult();
        }
    }
}
