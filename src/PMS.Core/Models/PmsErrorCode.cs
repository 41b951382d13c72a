/*
 * Error codes for the responses. Aliases reuse the six base values, so UserBlockedOut equals
 * AccountLockedOut (1) and OperationFailed equals AccountDoesNotExist (2).
 */
namespace Compass.Pms.Authentication.Models
{
    public enum PmsErrorCode
    {
        None,
        AccountLockedOut,
        AccountDoesNotExist,
        UserTokenExpired,
        CookieHeaderMissing,
        NoPermission,
        UserIsLockedOut = AccountLockedOut,
        UserBlockedOut = AccountLockedOut,
        WrongUserNameOrPassword = AccountDoesNotExist,
        OperationFailed = AccountDoesNotExist,
        InvalidUserIdOrPassword = AccountDoesNotExist,
        DoesntHavePermission = NoPermission,
        InvalidAuthentication = NoPermission
    }
}
