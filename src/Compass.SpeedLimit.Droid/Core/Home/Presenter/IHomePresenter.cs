/*
 * Presenter contract that loads the signs still pending for a given user.
 */
using Compass.SpeedLimit.Core.Entities;

namespace Compass.SpeedLimit.Droid.Core.Home.Presenter
{
    public interface IHomePresenter
    {
        void GetPendingSignsByUserId(User user);
    }
}
