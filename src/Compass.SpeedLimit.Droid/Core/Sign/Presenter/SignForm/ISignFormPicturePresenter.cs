/*
 * Presenter contract that gets a sign picture either from the camera or from the gallery.
 */
namespace Compass.SpeedLimit.Droid.Core.Sign.Presenter.SignForm
{
    public interface ISignFormPicturePresenter
    {
        void TakePhoto();
        void BrowseGallery();
    }
}
