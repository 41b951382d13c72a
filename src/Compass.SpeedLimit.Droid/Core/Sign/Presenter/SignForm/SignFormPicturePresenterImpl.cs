/*
 * Presenter behind the sign form's picture step, offering TakePhoto and BrowseGallery for
 * ISignFormPicturePresenter. It holds only the IPmsLog it is given and writes each call to that
 * log under its Tag.
 */
using System;

using Compass.SpeedLimit.Droid.Core.Base.Presenter;
using Compass.SpeedLimit.Core.Interfaces;

namespace Compass.SpeedLimit.Droid.Core.Sign.Presenter.SignForm
{
    public class SignFormPicturePresenterImpl : AbstractPresenterImpl, ISignFormPicturePresenter
    {
        private const string Tag = "SignFormPicturePresenterImpl";

        private readonly IPmsLog _logger;

        public SignFormPicturePresenterImpl(IPmsLog logger)
        {
            _logger = logger;
        }

        public void TakePhoto()
        {
            _logger.Error(Tag, "Take Photo() - Not implemented");
            throw new NotImplementedException();
        }

        public void BrowseGallery()
        {
            _logger.Error(Tag, "BrowseGallery() - Not implemented");
            throw new NotImplementedException();
        }
    }
}
