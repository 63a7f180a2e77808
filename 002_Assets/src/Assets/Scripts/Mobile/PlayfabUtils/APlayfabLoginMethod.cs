/*
 * Every Login overload ends in one Login call. It stores its arguments, sets LoggingIn and calls
 * the subclass's InternalLogin. The subclass answers through OnLoginSuccess or OnLoginApiError,
 * which set the new state and answer the stored callback before raising the signal. Link and
 * unlink work the same way: the callback is stored, the busy flag is set, and the Internal method
 * is called. FinishLink or FinishUnlink then clears the flag and answers the callback once.
 * Reconnect replays the stored login arguments.
 */
using PlayFab;
using PlayFab.ClientModels;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.Events;
using DorlaVia.View.Window;

namespace Assets.Scripts.Mobile.PlayfabUtils
{
    /// <summary>
    /// Shared part of every PlayFab login method: keeps the login, link and unlink state, raises
    /// their signals and answers the callers' callbacks. A subclass only sends the request that its
    /// account type needs and reports back through OnLoginSuccess, OnLoginApiError, OnLinkResult,
    /// OnLinkFailed, OnUnlinkResult and OnUnlinkFailed.
    /// </summary>
    public abstract class APlayfabLoginMethod : MonoBehaviour, IPlayfabLoginMethod
    {
        /// <summary>
        /// Callers subscribe through the read-only properties below. Their listeners stay attached
        /// across every later login, link and reconnect.
        /// </summary>
        private readonly Signal<LoginResult> _onLoggedInSignal = new Signal<LoginResult>();
        private readonly Signal<PlayFabError> _onLoginFailedSignal = new Signal<PlayFabError>();
        private readonly Signal<PlayfabLoginState> _onLoginStateChangeSignal = new Signal<PlayfabLoginState>();
        private readonly Signal<PlayfabLinkResult> _onLinkStateChangeSignal = new Signal<PlayfabLinkResult>();

        /// <summary>
        /// Only Login, Reconnect, OnLoginSuccess and OnLoginApiError change this state.
        /// </summary>
        private PlayfabLoginState _loginState = PlayfabLoginState.LoggedOut;
        /// <summary>
        /// These three, together with InfoRequestParam, are kept only so that Reconnect can repeat
        /// the last Login call.
        /// </summary>
        private bool _createAccount;
        private WindowDetail _parentWindowDetail;
        private UnityAction<bool, LoginResult, PlayFabError> _loginResultCallback;
        /// <summary>
        /// A new link or unlink call replaces any callback still waiting, so only the latest caller
        /// gets the answer.
        /// </summary>
        private UnityAction<PlayfabLinkResult> _linkResultCallback;
        private UnityAction<PlayfabUnlinkResult> _unlinkResultCallback;

        /// <summary>
        /// What the login asks the server to return with it; the last Login call sets it.
        /// </summary>
        protected GetPlayerCombinedInfoRequestParams InfoRequestParam;

        public PlayfabLoginState LoginState
        {
            get { return _loginState; }
            // Setting the same state again raises no signal. For example, Reconnect while already
            // LoggedOut announces nothing until LoggingIn.
            private set
            {
                if (_loginState != value)
                {
                    _loginState = value;
                    _onLoginStateChangeSignal.Dispatch(value);
                }
            }
        }

        public Signal<LoginResult> OnLoggedInSignal
        {
            get { return _onLoggedInSignal; }
        }

        public Signal<PlayFabError> OnLoginFailedSignal
        {
            get { return _onLoginFailedSignal; }
        }

        public Signal<PlayfabLoginState> OnLoginStateChangeSignal
        {
            get { return _onLoginStateChangeSignal; }
        }

        public Signal<PlayfabLinkResult> OnLinkStateChangeSignal
        {
            get { return _onLinkStateChangeSignal; }
        }

        public bool IsLinking { get; private set; }

        public bool IsUnlinking { get; private set; }

        public void Login(bool createAccount, GetPlayerCombinedInfoRequestParams infoRequestParam, UnityAction<bool, LoginResult, PlayFabError> loginResultCallback, WindowDetail parentWindowDetail)
        {
            // A second login while one is running is ignored; its callback would never be answered.
            if (LoginState == PlayfabLoginState.LoggingIn)
            {
                Debug.LogWarning("[APlayfabLoginMethod] Login already in progress.");
                return;
            }

            // The arguments are stored before InternalLogin because the subclass reads
            // InfoRequestParam, and an answer that comes back at once must find the new callback.
            _createAccount = createAccount;
            _parentWindowDetail = parentWindowDetail;
            _loginResultCallback = loginResultCallback;
            InfoRequestParam = infoRequestParam;

            // LoggingIn is set before the request. A subclass that answers synchronously then goes
            // LoggingIn to LoggedIn in order and is not overwritten afterwards.
            LoginState = PlayfabLoginState.LoggingIn;
            InternalLogin(createAccount, parentWindowDetail);
        }

        public void Login(bool createAccount, GetPlayerCombinedInfoRequestParams infoRequestParam, UnityAction<bool, LoginResult, PlayFabError> loginResultCallback)
        {
            Login(createAccount, infoRequestParam, loginResultCallback, null);
        }

        /// <summary>
        /// These overloads pass null for the callback and/or the window. A login then answers only
        /// through the signals.
        /// </summary>
        public void Login(bool createAccount, GetPlayerCombinedInfoRequestParams infoRequestParam)
        {
            Login(createAccount, infoRequestParam, null, null);
        }

        public void Login(bool createAccount, GetPlayerCombinedInfoRequestParams infoRequestParam, WindowDetail parentWindowDetail)
        {
            Login(createAccount, infoRequestParam, null, parentWindowDetail);
        }

        /// <summary>
        /// Logs in again with the arguments of the last Login call.
        /// </summary>
        public void Reconnect()
        {
            // Forcing LoggedOut first lets Reconnect pass the LoggingIn guard in Login, even while
            // an earlier login is still running. Before any Login call, the stored values are
            // their defaults: false and nulls.
            LoginState = PlayfabLoginState.LoggedOut;
            Login(_createAccount, InfoRequestParam, _loginResultCallback, _parentWindowDetail);
        }

        public void LinkToPlayfabAccount(bool forceLink, UnityAction<PlayfabLinkResult> linkResultCallback, WindowDetail parentWindowDetail = null)
        {
            _linkResultCallback = linkResultCallback;
            // Without a logged-in session the subclass is never asked. The caller gets
            // NotLogedInLinkAccount at once, and IsLinking stays false.
            if (LoginState != PlayfabLoginState.LoggedIn)
            {
                FinishLink(PlayfabLinkResult.NotLogedInLinkAccount);
                return;
            }

            IsLinking = true;
            InternalLinkToPlayfabAccount(forceLink);
        }

        public void UnlinkFromPlayfabAccount(UnityAction<PlayfabUnlinkResult> unlinkCallback)
        {
            // Unlink checks no login state and always passes the request to the subclass.
            _unlinkResultCallback = unlinkCallback;
            IsUnlinking = true;
            InternalUnlinkFromPlayfabAccount();
        }

        public abstract bool IsLinkedToPlayfabAccount(UserAccountInfo accountInfo);

        protected abstract void InternalLogin(bool createAccount, WindowDetail parentWindowDetail = null);

        protected abstract void InternalLinkToPlayfabAccount(bool forceLink);

        protected abstract void InternalUnlinkFromPlayfabAccount();

        /// <summary>
        /// The direct callback runs before the signal, so the caller that started the login hears
        /// the result before other listeners.
        /// </summary>
        protected void OnLoginSuccess(LoginResult result)
        {
            LoginState = PlayfabLoginState.LoggedIn;
            if (_loginResultCallback != null)
            {
                _loginResultCallback(true, result, null);
            }
            _onLoggedInSignal.Dispatch(result);
        }

        protected void OnLoginApiError(PlayFabError error)
        {
            // The error is read here, so the subclass must pass a real PlayFabError.
            Debug.LogError("[APlayfabLoginMethod] Login failed: " + error.GenerateErrorReport());
            LoginState = PlayfabLoginState.LoggedOut;
            if (_loginResultCallback != null)
            {
                _loginResultCallback(false, null, error);
            }
            _onLoginFailedSignal.Dispatch(error);
        }

        protected void OnLinkResult()
        {
            FinishLink(PlayfabLinkResult.SuccessfullyLinked);
        }

        protected void OnLinkFailed(PlayFabError error)
        {
            Debug.LogError("[APlayfabLoginMethod] Link failed: " + error.GenerateErrorReport());
            // The login's own id belongs to another account, or this account already holds another
            // id of the same kind.
            switch (error.Error)
            {
                case PlayFabErrorCode.LinkedAccountAlreadyClaimed:
                    FinishLink(PlayfabLinkResult.LinkAccountAlreadyLinked);
                    break;
                case PlayFabErrorCode.AccountAlreadyLinked:
                    FinishLink(PlayfabLinkResult.PlayfabAccountAlreadyLinked);
                    break;
                default:
                    FinishLink(PlayfabLinkResult.Error);
                    break;
            }
        }

        protected void OnUnlinkResult()
        {
            FinishUnlink(PlayfabUnlinkResult.SuccessfullyUnlinked);
        }

        protected void OnUnlinkFailed(PlayFabError error)
        {
            Debug.LogError("[APlayfabLoginMethod] Unlink failed: " + error.GenerateErrorReport());
            // Only AccountNotLinked has its own result; every other error code becomes Error.
            FinishUnlink(error.Error == PlayFabErrorCode.AccountNotLinked ? PlayfabUnlinkResult.AccountNotLinked : PlayfabUnlinkResult.Error);
        }

        /// <summary>
        /// The callback is cleared after use, so a second finish reaches only the signal. The
        /// signal fires for every link result, including the not-logged-in case.
        /// </summary>
        private void FinishLink(PlayfabLinkResult result)
        {
            IsLinking = false;
            if (_linkResultCallback != null)
            {
                _linkResultCallback(result);
                _linkResultCallback = null;
            }
            _onLinkStateChangeSignal.Dispatch(result);
        }

        /// <summary>
        /// Unlike FinishLink, this raises no signal. Only the caller of UnlinkFromPlayfabAccount
        /// learns the result.
        /// </summary>
        private void FinishUnlink(PlayfabUnlinkResult result)
        {
            IsUnlinking = false;
            if (_unlinkResultCallback != null)
            {
                _unlinkResultCallback(result);
                _unlinkResultCallback = null;
            }
        }
    }
}
