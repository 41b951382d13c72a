/*
 * View callbacks for login: authenticating, success with the user, failure with a message, or a
 * required update.
 */
using Compass.SpeedLimit.Core.Entities;

namespace Compass.SpeedLimit.Droid.Core.Login.UI
{
    public interface ILoginView
    {
        void OnAuthenticating();

        void OnLoginSuccess(User user);

        void OnLoginFail(string message);

        void ApplicationUpdateRequest();
    }
}
