/*
 * Callbacks a view receives during a sync: start, finish, failure with a message, rejected
 * authentication, or a required application update.
 */
namespace Compass.SpeedLimit.Droid.Core.Base.UI
{
    public interface IBaseView
    {
        void OnSyncStart(bool background);

        void OnSyncFinish(bool background);

        void OnSyncFailed(string message);

        void SyncAuthenticationFailed();

        void ApplicationUpdateRequest();
    }
}
