/*
 * Wraps PlayFab CloudScript calls with a per-attempt timeout, limited retries and error pop-ups.
 * Each Execute overload funnels into the generic one, which creates a handler that sends the
 * request from its constructor and stays in a static list until it reports it has finished.
 * Replies, API errors and timeouts end in the handler's success or fail path, except throttling
 * errors, which may resend the request; both paths mark the handler finished and remove it from
 * the list, and a late reply after that is ignored. Results reach the caller converted to its type
 * by a JSON round trip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Objects;
using Assets.Scripts.Windows;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Events;
using EventSystem = UnityEngine.EventSystems.EventSystem;

namespace Assets.Scripts.Playfab
{
    public static class CloudScript
    {
        /// <summary>
        /// Applies to each attempt separately; a resend starts a fresh countdown.
        /// </summary>
        public const float TimeoutDuration = 10;          // seconds

        /// <summary>
        /// Holds each handler while its request is in flight, keeping a reference to it until
        /// OnExecutionFinished removes it.
        /// </summary>
        private static List<ICloudScriptInternalExecutionHandler> _runningExecutions = new List<ICloudScriptInternalExecutionHandler>();

        /// <summary>
        /// The untyped overloads deliver a JsonObject, which still goes through the JSON conversion
        /// because that type is not object.
        /// </summary>
        public static void Execute(string functionName, Action<PlayFab.Json.JsonObject> callbackOnSuccess, Action<PlayFabError> callbackOnFail = null)
        {
            Execute(functionName, null, callbackOnSuccess, callbackOnFail);
        }

        public static void Execute(string functionName, object functionArgs = null, Action<PlayFab.Json.JsonObject> callbackOnSuccess = null, Action<PlayFabError> callbackOnFail = null)
        {
            Execute<PlayFab.Json.JsonObject>(functionName, functionArgs, callbackOnSuccess, callbackOnFail);
        }

        public static void Execute<ReturnType>(string functionName, Action<ReturnType> callbackOnSuccess, Action<PlayFabError> callbackOnFail = null)
        {
            Execute<ReturnType>(functionName, null, callbackOnSuccess, callbackOnFail);
        }

        /// <summary>
        /// No request is sent here; the handler's constructor sends the first attempt.
        /// </summary>
        public static void Execute<ReturnType>(string functionName, object functionArgs = null, Action<ReturnType> callbackOnSuccess = null, Action<PlayFabError> callbackOnFail = null)
        {
            var handler = new CloudScriptInternalExecutionHandler<ReturnType>(functionName, functionArgs, callbackOnSuccess, callbackOnFail, OnExecutionFinished);
            _runningExecutions.Add(handler);
        }

        private static void OnExecutionFinished(ICloudScriptInternalExecutionHandler executionHandler)
        {
            _runningExecutions.Remove(executionHandler);
        }
    }

    class CloudScriptInternalExecutionHandler<ReturnType> : ICloudScriptInternalExecutionHandler
    {
        private string _functionName;
        private object _functionArgs;
        private Action<ReturnType> _callbackOnSuccess;
        private Action<PlayFabError> _callbackOnFail;
        private Action<ICloudScriptInternalExecutionHandler> _internalCallbackOnFinished;

        /// <summary>
        /// Attempts still allowed: set to 3 and decremented at each send, so at most three requests
        /// go out.
        /// </summary>
        private int _retriesLeft;
        private Coroutine _timeoutCoroutine;
        /// <summary>
        /// Set once completion is reported; replies arriving afterwards, for example after a
        /// timeout, are dropped.
        /// </summary>
        private bool _finished;

        public CloudScriptInternalExecutionHandler(string functionName, object functionArgs,
            Action<ReturnType> callbackOnSuccess,
            Action<PlayFabError> callbackOnFail,
            Action<ICloudScriptInternalExecutionHandler> internalCallbackOnFinished)
        {
            _functionName = functionName;
            _functionArgs = functionArgs;
            _callbackOnSuccess = callbackOnSuccess;
            _callbackOnFail = callbackOnFail;
            _internalCallbackOnFinished = internalCallbackOnFinished;

            _retriesLeft = 3;

            Execute();
        }

        /// <summary>
        /// Each send starts its own timeout on PlayfabManager, since this plain class cannot run
        /// coroutines itself.
        /// </summary>
        private void Execute()
        {
            _retriesLeft--;

            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName = _functionName,
                FunctionParameter = _functionArgs,
                RevisionSelection = PlayfabManager.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            },
                OnSuccessResponse,
                OnApiError);

            _timeoutCoroutine = PlayfabManager.Instance.StartCoroutine(TimeoutCountdown());
        }

        /// <summary>
        /// The countdown is stopped before the finished check, so any reply cancels the pending
        /// timeout.
        /// </summary>
        private void OnSuccessResponse(ExecuteCloudScriptResult result)
        {
            PlayfabManager.Instance.StopCoroutine(_timeoutCoroutine);
            if (_finished) return;

            // A script-level error arrives inside a successful API reply, so it is turned into a
            // failure here with an empty PlayFabError.
            if (result.Error != null)
            {
                Debug.LogErrorFormat(
                    "Playfab: Error {0} -- \"{1}\"\n\nError STACKTRACE:\n{2}",
                    result.Error,
                    result.Error.Message,
                    result.Error.StackTrace
                );

                InvokeCallbackOnFail(new PlayFabError());
                return;
            }

            // Error-level script logs are only written to the console; the call still counts as a
            // success.
            foreach (var log in result.Logs)
            {
                if (log.Level == "Error")
                {
                    Debug.LogErrorFormat("Playfab: Error log with message: {0}", log.Message);
                }
            }

            InvokeCallbackOnSuccess(result.FunctionResult);
        }

        private void OnApiError(PlayFabError error)
        {
            PlayfabManager.Instance.StopCoroutine(_timeoutCoroutine);
            if (_finished) return;

            Debug.LogError("API call error: " + error.ToString() + Environment.NewLine + error.GenerateErrorReport());

            // Errors fall into four groups: connection failures show a pop-up offering reconnect
            // and fail at once; throttling shows "ServerAreBusy" and may resend; the listed server
            // and quota errors show "ServerError" with no retry and fail; all others fail without
            // a pop-up.
            switch (error.Error)
            {
                case PlayFabErrorCode.UnableToConnectToDatabase:
                case PlayFabErrorCode.ServiceUnavailable:
                    // CloseOnSignal is given the everything-loaded signal only while
                    // PlayfabManager is still loading.
                    WindowMgr.OpenWindowOnRoot(WindowID.NetworkError, new NetworkErrorPopUpController.NetworkErrorPopUpContext
                    {
                        Message = "ConnectionFailed",
                        RetryAction = PlayfabManager.Instance.Reconnect,
                        CloseOnSignal = PlayfabManager.Instance.IsLoading ? PlayfabManager.Instance.SignalOnEverythingLoaded : null
                    });

                    InvokeCallbackOnFail(error);
                    break;

                case PlayFabErrorCode.APIClientRequestRateLimitExceeded:
                case PlayFabErrorCode.CloudScriptExecutionTimeLimitExceeded:
                case PlayFabErrorCode.DataUpdateRateExceeded:
                    // The request is not failed here; OnThrottledRetry runs from the pop-up's
                    // return callback and decides between resending and failing.
                    WindowMgr.OpenWindowOnRoot(WindowID.NetworkError, new NetworkErrorPopUpController.NetworkErrorPopUpContext
                    {
                        Message = "ServerAreBusy",
                        DelayToClose = 10
                    },
                    windowReturnData =>
                    {
                        OnThrottledRetry(error);
                    });
                    break;

                case PlayFabErrorCode.InvalidParams:
                case PlayFabErrorCode.FailedByPaymentProvider:
                case PlayFabErrorCode.GameNotFound:
                case PlayFabErrorCode.BuildNotFound:
                case PlayFabErrorCode.InvalidDeveloper:
                case PlayFabErrorCode.TitleNotActivated:
                case PlayFabErrorCode.BodyTooLarge:
                case PlayFabErrorCode.BuildPackageDoesNotExist:
                case PlayFabErrorCode.JavascriptException:
                case PlayFabErrorCode.InternalServerError:
                case PlayFabErrorCode.DatabaseThroughputExceeded:
                case PlayFabErrorCode.VersionNotFound:
                case PlayFabErrorCode.DAULimitExceeded:
                case PlayFabErrorCode.APIRequestLimitExceeded:
                case PlayFabErrorCode.BuildNotAvailable:
                case PlayFabErrorCode.ContentQuotaExceeded:
                case PlayFabErrorCode.KeyLengthExceeded:
                case PlayFabErrorCode.DataLengthExceeded:
                case PlayFabErrorCode.TooManyKeys:
                case PlayFabErrorCode.TotalDataSizeExceeded:
                case PlayFabErrorCode.InvalidJSONContent:
                case PlayFabErrorCode.InvalidDropTable:
                case PlayFabErrorCode.StatisticCountLimitExceeded:
                case PlayFabErrorCode.StatisticVersionIncrementRateExceeded:
                case PlayFabErrorCode.CloudScriptFunctionArgumentSizeExceeded:
                case PlayFabErrorCode.CloudScriptAPIRequestCountExceeded:
                case PlayFabErrorCode.CloudScriptHTTPRequestError:
                case PlayFabErrorCode.OverLimit:
                case PlayFabErrorCode.CatalogNotConfigured:
                case PlayFabErrorCode.GameServerBuildSizeLimitExceeded:
                case PlayFabErrorCode.GameServerBuildCountLimitExceeded:
                case PlayFabErrorCode.VirtualCurrencyCountLimitExceeded:
                case PlayFabErrorCode.TitleNewsItemCountLimitExceeded:
                case PlayFabErrorCode.GameServerHostCountLimitExceeded:
                case PlayFabErrorCode.PlayerTagCountLimitExceeded:
                case PlayFabErrorCode.LimitNotAnUpgradeOption:
                case PlayFabErrorCode.APIRequestsDisabledForTitle:
                    WindowMgr.OpenWindowOnRoot(WindowID.NetworkError, new NetworkErrorPopUpController.NetworkErrorPopUpContext
                    {
                        Message = "ServerError",
                        RetryAction = null,
                        CloseOnSignal = null,
                    });
                    InvokeCallbackOnFail(error);
                    break;

                case PlayFabErrorCode.StatisticVersionAlreadyIncrementedForScheduledInterval:
                case PlayFabErrorCode.ContainerKeyInvalid:
                case PlayFabErrorCode.NoWritePermissionsForEvent:
                case PlayFabErrorCode.CloudScriptAPIRequestError:
                case PlayFabErrorCode.InsufficientGuildRole:
                case PlayFabErrorCode.GuildNotFound:
                case PlayFabErrorCode.EventNotFound:
                case PlayFabErrorCode.InvalidEventField:
                case PlayFabErrorCode.InvalidEventName:
                    // These codes, and any code not listed, are reported through the fail callback
                    // with no pop-up.
                    InvokeCallbackOnFail(error);
                    break;

                default:
                    InvokeCallbackOnFail(error);
                    break;
            }
        }

        /// <summary>
        /// Trace: the constructor sets 3 and the first send leaves 2, so two throttled replies are
        /// resent (2 to 1, then 1 to 0) and the third throttled reply fails with the logged error.
        /// </summary>
        private void OnThrottledRetry(PlayFabError error)
        {
            if (_retriesLeft > 0)
            {
                Execute();
                return;
            }
            Debug.LogErrorFormat("Execution of CloudScript function '{0}' has failed after 3 retries", _functionName);
            InvokeCallbackOnFail(error);
        }

        /// <summary>
        /// A null callback or a null result skips the callback but still marks the handler
        /// finished.
        /// </summary>
        private void InvokeCallbackOnSuccess(object functionResult)
        {
            if (_callbackOnSuccess != null && functionResult != null)
            {
                // The JSON round trip turns the generic result from PlayFab into a typed
                // ReturnType object.
                if (typeof(ReturnType) != typeof(object))
                {
                    string serializedString = PlayFab.Json.JsonWrapper.SerializeObject(functionResult);
                    ReturnType deserializedResult;
                    try
                    {
                        deserializedResult = PlayFab.Json.JsonWrapper.DeserializeObject<ReturnType>(serializedString);
                    }
                    catch (Exception)
                    {
                        Debug.LogError("Could not deserialize object as " + typeof(ReturnType));
                        // Fallback cast; if functionResult is not already a ReturnType the call fails.
                        if (!(functionResult is ReturnType))
                        {
                            InvokeCallbackOnFail(new PlayFabError { ErrorMessage = "Could not deserialize result" });
                            return;
                        }
                        deserializedResult = (ReturnType)functionResult;
                    }
                    // In both branches finishing comes after the callback, so the handler leaves
                    // the running list only once the caller has its result.
                    _callbackOnSuccess(deserializedResult);

                    InvokeInternalCallbackOnFinished();
                    return;
                }

                _callbackOnSuccess((ReturnType)functionResult);
            }

            InvokeInternalCallbackOnFinished();
        }

        /// <summary>
        /// A null fail callback is allowed; the handler is marked finished either way.
        /// </summary>
        private void InvokeCallbackOnFail(PlayFabError error)
        {
            if (_callbackOnFail != null)
            {
                _callbackOnFail(error);
            }

            InvokeInternalCallbackOnFinished();
        }

        /// <summary>
        /// Uses unscaled time so a changed Time.timeScale does not stretch or freeze the countdown;
        /// the check runs once per frame.
        /// </summary>
        IEnumerator TimeoutCountdown()
        {
            float timeoutTime = Time.unscaledTime + CloudScript.TimeoutDuration;

            while (Time.unscaledTime < timeoutTime)
            {
                yield return null;
            }

            OnTimedOut();
        }

        /// <summary>
        /// Failing here sets _finished, so a reply that arrives later is ignored.
        /// </summary>
        private void OnTimedOut()
        {
            Debug.LogErrorFormat("Execution of CloudScript function '{0}' has timed out!", _functionName);
            InvokeCallbackOnFail(new PlayFabError { ErrorMessage = "Timed out"});
        }

        /// <summary>
        /// A missing completion callback throws instead of finishing, because CloudScript depends
        /// on it to drop the handler from its list.
        /// </summary>
        private void InvokeInternalCallbackOnFinished()
        {
            if (_internalCallbackOnFinished == null)
            {
                throw new Exception("Callback on finished may not be null!");
            }

            _finished = true;
            _internalCallbackOnFinished.Invoke(this);
        }

    }
}
