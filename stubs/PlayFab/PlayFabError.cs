// Stand-in for PlayFab.PlayFabError and PlayFab.PlayFabErrorCode (PlayFab SDK): the error that an
// API call hands to its error callback, and the error codes that the game and the stand-in server
// name.
namespace PlayFab
{
    /// <summary>
    /// An API call's failure: the API it came from, error code and message.
    /// </summary>
    public class PlayFabError
    {
        public string ApiEndpoint;
        public PlayFabErrorCode Error;
        public string ErrorMessage;

        public string GenerateErrorReport()
        {
            return ApiEndpoint == null ? ErrorMessage : ApiEndpoint + ": " + ErrorMessage;
        }

        public override string ToString()
        {
            return Error + ": " + ErrorMessage;
        }
    }

    /// <summary>
    /// PlayFab's error codes, those that the game or the stand-in server names.
    /// </summary>
    public enum PlayFabErrorCode
    {
        ConnectionError = 2,
        ServiceUnavailable = 1123,
        InvalidParams = 1000,
        AccountNotFound = 1001,
        FailedByPaymentProvider = 1015,
        InvalidReceipt = 1021,
        GameNotFound = 1024,
        BuildNotFound = 1032,
        InvalidDeveloper = 1035,
        TitleNotActivated = 1042,
        ItemNotFound = 1047,
        NameNotAvailable = 1058,
        InsufficientFunds = 1059,
        BodyTooLarge = 1068,
        NotAuthenticated = 1074,
        BuildPackageDoesNotExist = 1085,
        JavascriptException = 1099,
        UnableToConnectToDatabase = 1101,
        InternalServerError = 1110,
        LockedPendingFileUpload = 1350,
        PendingFileUploadAbort = 1351,
        VersionMismatch = 1352,

        // Codes below without a fixed number in this stand-in.
        AccountAlreadyLinked = 2000,
        LinkedAccountAlreadyClaimed,
        AccountNotLinked,
        WrongVirtualCurrency,
        WrongPrice,
        ProfileDoesNotExist,
        CloudScriptAPIRequestError,
        CloudScriptAPIRequestCountExceeded,
        CloudScriptExecutionTimeLimitExceeded,
        CloudScriptFunctionArgumentSizeExceeded,
        CloudScriptHTTPRequestError,
        APIClientRequestRateLimitExceeded,
        APIRequestLimitExceeded,
        APIRequestsDisabledForTitle,
        BuildNotAvailable,
        CatalogNotConfigured,
        ContainerKeyInvalid,
        ContentQuotaExceeded,
        DAULimitExceeded,
        DatabaseThroughputExceeded,
        DataLengthExceeded,
        DataUpdateRateExceeded,
        EventNotFound,
        FileNotFoundOnCDN,
        GameServerBuildCountLimitExceeded,
        GameServerBuildSizeLimitExceeded,
        GameServerHostCountLimitExceeded,
        GuildNotFound,
        InsufficientGuildRole,
        InvalidDropTable,
        InvalidEventField,
        InvalidEventName,
        InvalidJSONContent,
        KeyLengthExceeded,
        LimitNotAnUpgradeOption,
        NoWritePermissionsForEvent,
        OverLimit,
        PlayerTagCountLimitExceeded,
        StatisticCountLimitExceeded,
        StatisticVersionAlreadyIncrementedForScheduledInterval,
        StatisticVersionIncrementRateExceeded,
        TitleNewsItemCountLimitExceeded,
        TooManyKeys,
        TotalDataSizeExceeded,
        VersionNotFound,
        VirtualCurrencyCountLimitExceeded,
        GroupNotFound,
        GroupApplicationNotFound,
        FileNotFound
    }
}
