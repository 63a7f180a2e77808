using PlayFab.ClientModels;
using strange.extensions.implicitBind.api;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.Events;
using DorlaVia.View.Window;
namespace Assets.Scripts.Mobile.PlayfabUtils
{
  /// <summary>
  /// Login, reconnect and account-link operations, with state exposed through StrangeIoC signals.
  /// </summary>
  public interface IPlayfabLoginMethod
  {
    /// <summary>
    ///  Log in to playfab service. Login result event will be thrown only if login was succefull. Otherwise first failed result will be thrown.
    ///  </summary>
    ///  <param name="loginResultCallback">Check The listremover is already added. Otherwsie the object must removelisteners</param>
    void Login(bool createAccount, GetPlayerCombinedInfoRequestParams infoRequestParam,UnityAction<bool, LoginResult, PlayFab.PlayFabError> loginResultCallback, WindowDetail parentWindowDetail);
    /// <summary>
    /// These overloads omit the parent window detail, the result callback, or both.
    /// </summary>
    void Login(bool createAccount, GetPlayerCombinedInfoRequestParams infoRequestParam, UnityAction<bool, LoginResult, PlayFab.PlayFabError> loginResultCallback);
    void Login(bool createAccount, GetPlayerCombinedInfoRequestParams infoRequestParam);
    void Login(bool createAccount, GetPlayerCombinedInfoRequestParams infoRequestParam, WindowDetail parentWindowDetail);

    /// <summary>
    /// When failed to connect to playfab or when token is invalidated reconnect to playfab can be called. Maybe listening for new events will be necesery Check OnLoginStateChange
    /// </summary>
    void Reconnect();

    PlayfabLoginState LoginState
    {
      get;
    }
    /// <summary>
    /// For a StrangeIoC Signal, AddListener listeners stay until RemoveListener is called, while
    /// AddOnce listeners fire for a single dispatch.
    /// </summary>
    Signal<PlayFab.ClientModels.LoginResult> OnLoggedInSignal
    {
      get;
    }
    Signal<PlayFab.PlayFabError> OnLoginFailedSignal
    {
      get;
    }
    Signal<PlayfabLoginState> OnLoginStateChangeSignal
    {
      get;
    }

    /// <summary>
    /// Link to playfab account. Maybe windows messages are necesery. Check resulting status. Link will not interrupt exsisting playfab connection. Windows specific.
    /// </summary>
    void LinkToPlayfabAccount(bool forceLink, UnityAction<PlayfabLinkResult> linkResultCallback, WindowDetail parentWindowDetail = null);
    /// <summary>
    /// Unlinks from playfab account. Unlink will not interupt exsisting playfab connection.
    /// </summary>
    void UnlinkFromPlayfabAccount(UnityAction<PlayfabUnlinkResult> unlinkCallback);


    /// <summary>
    /// Check if logged in account is linked
    /// </summary>
    bool IsLinkedToPlayfabAccount(PlayFab.ClientModels.UserAccountInfo accountInfo);
    /// <summary>
    /// Read-only flags for a link or unlink that is in progress.
    /// </summary>
    bool IsLinking
    {
      get;
    }
    bool IsUnlinking
    {
      get;
    }
    /// <summary>
    /// Each dispatch carries one PlayfabLinkResult.
    /// </summary>
    Signal<PlayfabLinkResult> OnLinkStateChangeSignal
    {
      get;
    }
  }
  /// <summary>
  /// Implicit values 0 to 4, so an unset result reads NotLogedInLinkAccount.
  /// </summary>
  public enum PlayfabLinkResult
  {
    
    NotLogedInLinkAccount,
    
    LinkAccountAlreadyLinked,
    PlayfabAccountAlreadyLinked,
    

    Error,
    SuccessfullyLinked
  }
  /// <summary>
  /// AccountNotLinked is zero, so an unset unlink result reads AccountNotLinked.
  /// </summary>
  public enum PlayfabUnlinkResult
  {
    AccountNotLinked,
    Error, 
    SuccessfullyUnlinked
  }
  /// <summary>
  /// Same three stages as LoginState; LoggedOut is zero and the default.
  /// </summary>
  public enum PlayfabLoginState
  {
    LoggedOut,
    LoggingIn,
    LoggedIn
  }
  /// <summary>
  /// NoLogin is zero, the default of an unset login type.
  /// </summary>
  public enum PlayfabLoginType
  {
    NoLogin,
    UnityLogin,
    AndroidIdLogin,
    FacebookLogin,
  }
}
