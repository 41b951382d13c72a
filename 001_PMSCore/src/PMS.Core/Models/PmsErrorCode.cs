namespace Compass.Pms.Authentication.Models
{
    public enum PmsErrorCode
    {
        None,
        AccountLockedOut,
        AccountDoesNotExist,
        UserTokenExpired,
        CookieHeaderMissing,
        NoPermission
    }
}
