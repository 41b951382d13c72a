/*
 * Presenter contract for the sign detail form that loads initial attributes, reacts to status
 * changes and returns a validated sign detail.
 */
using Compass.SpeedLimit.Droid.Core.Sign.Model;

namespace Compass.SpeedLimit.Droid.Core.Sign.Presenter.SignForm
{
    public interface ISignFormDetailPresenter
    {
        void OnLoadInitialSignDetailAttr();

        void OnStatusChanged(int status);

        SignDetail CheckInputValidation(SignDetail currentSignDetail);
    }
}
