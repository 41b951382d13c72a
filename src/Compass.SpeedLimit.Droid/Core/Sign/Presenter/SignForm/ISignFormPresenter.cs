/*
 * Presenter contract that loads a sign by id, saves a sign, returns the globally saved sign, and
 * deletes the selected sign on behalf of a user.
 */
using Compass.SpeedLimit.Core.Entities;

namespace Compass.SpeedLimit.Droid.Core.Sign.Presenter.SignForm
{
    public interface ISignFormPresenter
    {
        void LoadSign(int signId);

        void SaveSign(global::Compass.SpeedLimit.Core.Entities.Sign sign);

        global::Compass.SpeedLimit.Core.Entities.Sign GetSignGlobalSaved();

        void DeleteSign(User user, global::Compass.SpeedLimit.Core.Entities.Sign currentSignSelected);
    }
}
