/*
 * Sign form view that uses int keys and core Sign entities and receives the presenter's results:
 * it shows a loaded sign, and reports save or delete success with the sign, or failure.
 */
namespace Compass.SpeedLimit.Droid.Core.Sign.UI.SignForm
{
    public interface ISignFormView : ISignFormFragment<int, global::Compass.SpeedLimit.Core.Entities.Sign>
    {
        void ShowSign(global::Compass.SpeedLimit.Core.Entities.Sign globalSign);

        void SaveSignSuccessed(global::Compass.SpeedLimit.Core.Entities.Sign signUploaded);

        void SaveSignFailed();


        void DeletedSignSuccess(global::Compass.SpeedLimit.Core.Entities.Sign deletedSign);

        void DeletedSignFailed();
    }
}
