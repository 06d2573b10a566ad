namespace EWSBraveLor
{
    /// <summary>
    /// Result codes. The positive values are the ErrorCode values that the directory services send
    /// in their ErrorInfo; the negative ones are set by this library only.
    /// </summary>
    public enum errCode
    {
        eNoErrors = 0,
        eSystemError = 1,
        eInvalidParameter = 2,
        eInvalidData = 3,
        eDBConnectError = 4,

        eSearchNoResults = 100,
        eSearchTooManyResults = 101,
        eSearchNotEnoughSearchCriterias = 102,
        eSearchCriteriasError = 103,
        eSearchTooManyAddressIds = 104,
        eSearchEngineError = 105,
        eSearchUserHasNoContract = 106,
        eSearchTooManyPhoneNumbers = 107,
        eSearchAddAddressError = 108,
        eSearchTooManyRequests = 109,
        eSearchTooManyServices = 110,
        eSearchResultPageTooLarge = 111,
        eSearchCriteriasOrCombinationError = 112,
        eSearchRequestLimitReached = 113,

        eAdminLoginFailed = 200,
        eAdminRequestNotAllowed = 201,
        eAdminNotEnoughAccessRights = 202,
        eAdminUserExists = 203,
        eAdminInvalidDatas = 204,
        eAdminInsertionError = 205,
        eAdminDeletionError = 206,
        eAdminUpdateError = 207,
        eAdminInvalidSession = 208,
        eAdminInvalidService = 209,
        eAdminLoginLocked = 210,
        eAdminInvalidPasswordPattern = 211,
        eAdminUserNotFound = 212,
        eAdminNoResults = 213,

        eNdisSystemError = 300,
        eNdisNoPageDown = 301,
        eNdisNoPageUp = 302,
        eNdisSearchCriteriasErrorNdis = 303,
        eNdisTimeOut = 304,
        eNdisTimeOutInOneMinute = 305,
        eNdisTooManyEntries = 306,
        eNdisTooManyLocations = 307,
        eNdisUnknownEntry = 308,
        eNdisUnknownLocation = 309,
        eNdisInvalidMethodPhonetic = 310,
        eNdisInvalidMethodService = 311,

        eException = -1,
        eUnknown = -2,
        eOperational = -3
    }

    /// <summary>
    /// Countries served by the SearchPlus service, by their international dialling code.
    /// </summary>
    public enum CountryID : byte
    {
        france = 33,
        austria = 43,
        germany = 49
    }

    /// <summary>
    /// The side of a directory entry: private (home) or business.
    /// </summary>
    public enum addressPart
    {
        apPrivate,
        apBusiness
    }
}
