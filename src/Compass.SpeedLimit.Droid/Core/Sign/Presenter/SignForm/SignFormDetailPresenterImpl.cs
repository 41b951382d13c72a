/*
 * Loads the choices for the sign detail form and checks its required fields, reporting to
 * ISignFormDetailView. Service calls run through Task.Run, and results go to the view through the
 * base class Callback. The attribute lists are fetched once and reused, while speed limits are
 * fetched again on each status change.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Compass.SpeedLimit.Droid.Core.Base.Presenter;
using Compass.SpeedLimit.Core.Entities.RefEntities;
using Compass.SpeedLimit.Core.Interfaces;
using Compass.SpeedLimit.Droid.Core.Sign.Exceptions;
using Compass.SpeedLimit.Droid.Core.Sign.Model;
using Compass.SpeedLimit.Droid.Core.Sign.UI.SignForm;

namespace Compass.SpeedLimit.Droid.Core.Sign.Presenter.SignForm
{
    public class SignFormDetailPresenterImpl : AbstractPresenterImpl, ISignFormDetailPresenter
    {
        private const string Tag = "SignFormDetailPresenterimpl";

        private readonly IPmsLog _logger;
        private readonly ISpeedLimitServices _speedLimitServices;
        private readonly ISignFormDetailView _signFormDetailView;

        private SignDetailAttributes _signDetailAttributes;

        public SignFormDetailPresenterImpl(IPmsLog logger, ISpeedLimitServices speedLimitServices, ISignFormDetailView signFormDetailView)
        {
            _logger = logger;
            _logger.Info(Tag, "SignFormDetailPresenterImpl Instanciates");
            _speedLimitServices = speedLimitServices;
            _signFormDetailView = signFormDetailView;
        }

        public async void OnLoadInitialSignDetailAttr()
        {
            _logger.Info(Tag, "OnLoadInitialSignDetailAttr()");
            // The cache is checked before any work starts, so later calls hand the stored lists
            // straight to the view. Two calls made before the first one finishes would both fetch.
            _signDetailAttributes = _signDetailAttributes ?? await Task.Run(() =>
            {
                _logger.Info(Tag, "Get Sign Detail Attributes Started");
                // SpeedLimits starts empty because it depends on the chosen status, and RoadWidths
                // is left null.
                var signDetailAttributes = new SignDetailAttributes
                {
                    Mountings = _speedLimitServices.GetMountings(),
                    Sizes = _speedLimitServices.GetSizes(),
                    Statuses = _speedLimitServices.GetStatuses(),
                    MaintenanceIssues = _speedLimitServices.GetMaintenanceIssues(),
                    MaintenancePriorities = _speedLimitServices.GetMaintenancePriorities(),
                    SpeedLimits = new List<StatusSpeedLimit>()
                };
                _logger.Info(Tag, "Get Sign Detail Attributes Completed");

                return signDetailAttributes;
            });

            Callback(() =>
            {
                _signFormDetailView.SetInitialSignDetailsAttrComplete(_signDetailAttributes);
            });
        }

        public async void OnStatusChanged(int statusId)
        {
            _logger.Info(Tag, "OnStatusChanged() StatusId: " + statusId);
            var speedSigns = await Task.Run(() =>
            {
                try
                {
                    // A status of zero or below means none is chosen: for example, 0 gives an
                    // empty list without calling the service and disables the limits below. An
                    // ArgumentException from the service also yields an empty list; other
                    // exceptions are not caught here.
                    return statusId <= 0 ? new StatusSpeedLimit[] { } : _speedLimitServices.GetSpeedSignLimits(statusId);
                }
                catch (ArgumentException)
                {
                    return new StatusSpeedLimit[] { };
                }
            });
            _logger.Info(Tag, "OnStatusChanged() Completed - StatusId: " + statusId);

            Callback(() =>
            {
                _signFormDetailView.SetSpeedLimits(speedSigns);
            });

            Callback(() =>
            {
                _signFormDetailView.SetSpeedLimitsEnable(statusId > 0);
            });
        }

        /// <summary>
        /// Returns the same instance when valid. The checks run in order, so a detail with Status 0
        /// and SpeedLimitA 0 fails with the status message only. A null detail throws Java's
        /// IllegalArgumentException instead of SignFormException.
        /// </summary>
        public SignDetail CheckInputValidation(SignDetail currentSignDetail)
        {
            _logger.Info(Tag, "CheckInputValidation()");
            if (currentSignDetail == null)
            {
                throw new Java.Lang.IllegalArgumentException();
            }
            if (currentSignDetail.Status <= 0)
            {
                throw new SignFormException("Please select a Status");
            }
            if (currentSignDetail.SpeedLimitA <= 0)
            {
                throw new SignFormException("Please select Limit A");
            }
            return currentSignDetail;
        }
    }
}
