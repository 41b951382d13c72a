/*
 * Presenter contract that attempts a login with the entered credentials and the version name.
 */
using Compass.SpeedLimit.Droid.Core.Login.Model;

namespace Compass.SpeedLimit.Droid.Core.Login.Presenter
{
    public interface ILoginPresenter
    {
        void Login(UserLogin userLogin, string versionName);
    }
}
