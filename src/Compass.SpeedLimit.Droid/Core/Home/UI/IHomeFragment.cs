/*
 * Home screen contract that raises an upload-click event and shows or clears a synchronizing
 * state.
 */
namespace Compass.SpeedLimit.Droid.Core.Home.UI
{
    public interface IHomeFragment
    {
        event HomeFragment.UploadButtonClickEvt UploadButtonClick;

        void Synchronizing();

        void FinishSynchronizing();
    }
}
