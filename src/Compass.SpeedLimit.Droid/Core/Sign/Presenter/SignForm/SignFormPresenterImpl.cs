/*
 * Loads, saves and deletes one sign for the sign form, running each service call on a background
 * task and passing the outcome to ISignFormView through the base class Callback. Saves and deletes
 * are also sent to Xamarin.Insights, as tracked events or, on exceptions, as warning reports. A
 * successful save keeps the sign in _signGlobalSaved for GetSignGlobalSaved, which returns null
 * until then.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Compass.SpeedLimit.Droid.Core.Base.Presenter;
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Core.Entities.RefEntities;
using Compass.SpeedLimit.Core.Interfaces;
using Compass.SpeedLimit.Droid.Core.Sign.UI.SignForm;
using Compass.SpeedLimit.Droid.Utilities;

namespace Compass.SpeedLimit.Droid.Core.Sign.Presenter.SignForm
{
    public class SignFormPresenterImpl : AbstractPresenterImpl, ISignFormPresenter
    {
        public static readonly string Tag = "Sign Form Presenter";
        private readonly IPmsLog _logger;
        private readonly ISpeedLimitServices _services;
        private readonly ISignFormView _signFormView;
        /// <summary>
        /// Written on the background task, only after a save and its tracking both succeed.
        /// </summary>
        private Compass.SpeedLimit.Core.Entities.Sign _signGlobalSaved;

        public SignFormPresenterImpl(IPmsLog logger, ISpeedLimitServices services, ISignFormView signFormView)
        {
            _logger = logger;
            _services = services;
            _signFormView = signFormView;
            _logger.Info(Tag, "Sing Form Presenter Instanciate");
        }

        public async void LoadSign(int signId)
        {
            _logger.Info(Tag, "Load Sign Start with sign id: " + signId);
            var signGlobal = await Task.Factory.StartNew(() =>
            {
                // A negative id skips the service and shows null, so for example -1 opens the form
                // with no sign; 0 is still looked up.
                return signId >= 0 ? _services.GetSign(signId) : null;
            });
            _logger.Info(Tag, "Load Sign Finished with sign id: " + signId);

            Callback(() =>
            {
                _signFormView.ShowSign(signGlobal);
            });
        }

        public void SaveSign(Compass.SpeedLimit.Core.Entities.Sign sign)
        {
            // A null sign is ignored, and the view gets no callback.
            if (sign == null)
            {
                return;
            }
            Task.Factory.StartNew(() =>
            {
                try
                {
                    _logger.Info(Tag, "Save Sign with sign id: " + sign.Id);

                    // Read before SaveSign runs. Id 0 picks the "Create Sign" event and any other
                    // Id picks "Update Sign".
                    var isNewSign = sign.Id == 0;

                    _services.SaveSign(sign);

                    var eventName = isNewSign ? "Create Sign" : "Update Sign";

                    // For sign 12 as an update, the message reads "Sign  updated successfully
                    // sign_id = 12".
                    Xamarin.Insights.Track(eventName, new Dictionary<string, string>
                    {
                        {
                            SpeedLimitUtilities.GetInsightsTrackKey(),
                            "Sign " + (isNewSign ? " created " : " updated ") + "successfully sign_id = " + sign.Id
                        }
                    });

                    _signGlobalSaved = sign;

                    _logger.Info(Tag, "Sign Saved Completed with sign id: " + sign.Id);

                    Callback(() =>
                    {
                        _signFormView.SaveSignSuccessed(_signGlobalSaved);
                    });
                }
                catch (Exception e)
                {
                    // Any exception from the save or its tracking lands here. It is reported as a
                    // warning and logged, and the view gets SaveSignFailed while _signGlobalSaved
                    // keeps its earlier value.
                    var parameters = new Dictionary<string, string>
                    {
                        {"SaveSign", "SaveSign failed"}
                    };
                    Xamarin.Insights.Report(e, parameters, Xamarin.Insights.Severity.Warning);
                    _logger.Info(Tag, "Error while save sign with sign id: " + sign.Id + " Error: " + e.Message);
                    Callback(() =>
                    {
                        _signFormView.SaveSignFailed();
                    });
                }
            });
        }

        public Compass.SpeedLimit.Core.Entities.Sign GetSignGlobalSaved()
        {
            return _signGlobalSaved;
        }

        /// <summary>
        /// The whole delete runs on a background task and the method returns at once; the view
        /// learns the outcome only through the callbacks.
        /// </summary>
        public void DeleteSign(User user, Compass.SpeedLimit.Core.Entities.Sign signToDelete)
        {
            Task.Run(() =>
            {
                _logger.Info(Tag, "Delete sign with sign id: " + signToDelete.Id + " User Id: " + user.Id);

                // The delete event is tracked before the delete is tried, so it is recorded
                // whether or not the delete then succeeds.
                try
                {
                    // TRACK EVENT
                    Xamarin.Insights.Track("Delete Sign",
                        new Dictionary<string, string>
                        {
                                {
                                    SpeedLimitUtilities.GetInsightsTrackKey(),
                                    "Sign Delete pms_id:" +  signToDelete.PmsId
                                }
                        });

                    // A false result is a plain failure: the view gets DeletedSignFailed, but
                    // nothing is reported to Insights.
                    var isSignDeleted = _services.DeleteSign(signToDelete.Id, user.Id);
                    _logger.Info(Tag, "Delete sign " + (isSignDeleted ? "completed" : "Falied ") + " with sign id: " + signToDelete.Id + " User Id: " + user.Id);

                    if (isSignDeleted)
                    {
                        Callback(() =>
                        {
                            _signFormView.DeletedSignSuccess(signToDelete);
                        });
                    }
                    else
                    {
                        Callback(() =>
                        {
                            _signFormView.DeletedSignFailed();
                        });
                    }
                }
                catch (Exception e)
                {
                    // Exceptions from tracking or deleting are logged and reported with the sign's
                    // PmsId, then end in the same DeletedSignFailed callback.
                    _logger.Info(Tag, "Delete sign Falied with sign id: " + signToDelete.PmsId + " User Id: " + user.Id);
                    Xamarin.Insights.Report(e, new Dictionary<string, string>
                    {
                        {
                            "Delete Sign",
                            "Delete sign failed pms_sign_id: " + signToDelete.PmsId
                        }
                    }, Xamarin.Insights.Severity.Warning);
                    Callback(() =>
                    {
                        _signFormView.DeletedSignFailed();
                    });
                }
            });
        }
    }
}
