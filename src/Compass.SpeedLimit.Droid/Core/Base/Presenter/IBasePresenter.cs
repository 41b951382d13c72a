/*
 * Presenter contract that synchronizes a user's data, optionally in the background, along with a
 * version name.
 */
using Compass.SpeedLimit.Core.Entities;

namespace Compass.SpeedLimit.Droid.Core.Base.Presenter
{
    public interface IBasePresenter
    {
        void Sync(User user, bool background, string versionName);
    }
}
