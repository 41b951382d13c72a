/*
 * Sign form contract that takes a sign key of type T in and hands a sign of type K out, while
 * raising events when an upload succeeds, is canceled or is deleted.
 */
namespace Compass.SpeedLimit.Droid.Core.Sign.UI.SignForm
{
    public interface ISignFormFragment<in T, out K>
    {
        event SignFormFragment.OnSignUploadSuccessEvent OnSignUploadSuccess;

        event SignFormFragment.OnSignUploadCanceledEvent OnSignUploadCanceled;
        
        event SignFormFragment.OnSignUploadDeletedEvent OnSignUploadDeleted;

        void NewSignScreen();

        void EditSignScreen();

        void ShowSignScreen(T sign);

        K GetSign();

        bool BackPressed();
    }
}
