/*
 * Runs a data sync for a user on a pool task and reports to an IBaseView, passing every view call
 * through the inherited Callback so it is skipped once the view has left. Sync signals start, then
 * checks the app version and how long ago the last version check was, aborting with a failure plus
 * an update or re-login request if either fails. Otherwise it calls DoSync and signals finish.
 * Exceptions are sorted into authentication, connection and general failures, each sent through
 * SyncFail, which logs, reports to Insights and informs the view.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Compass.Pms.Authentication.Helpers;
using Compass.SpeedLimit.Core;
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Core.Interfaces;
using Compass.SpeedLimit.Core.Models;
using Compass.SpeedLimit.Droid.Core.Base.UI;
using Compass.SpeedLimit.Droid.Utilities;

namespace Compass.SpeedLimit.Droid.Core.Base.Presenter
{
    public class BasePresenterImpl : AbstractPresenterImpl, IBasePresenter
    {
        private const string Tag = "BasePresenterImpl";

        private readonly IPmsLog _logger;
        private readonly IBaseView _baseView;
        private readonly ISpeedLimitServices _services;

        public BasePresenterImpl(IPmsLog logger, IBaseView baseView, ISpeedLimitServices services)
        {
            _logger = logger;
            _baseView = baseView;
            _services = services;
            _logger.Info(Tag, "Base Presenter Instanciates");
        }

        /// <summary>
        /// Declared async void, so callers get no task to await and learn the outcome only through
        /// the view callbacks. The body runs inside Task.Run, so the view methods are invoked from
        /// a pool thread and must move to the UI thread themselves.
        /// </summary>
        public async void Sync(User user, bool background, string versionName)
        {
            Callback(() => _baseView.OnSyncStart(background));

            await Task.Run(async () =>
            {
                _logger.Info(Tag, $"Sync() UserId: {user.Id} Background: {background}");
                Xamarin.Insights.Track("Sync", new Dictionary<string, string>
                {
                    {SpeedLimitUtilities.GetInsightsTrackKey(), $"Sync called by user_id: {user.Id} Action done by:{(background ? "AutoSync" : "User Action")}"}
                });

                try
                {
                    // The parsed version name and the current network state go to the service; the
                    // returned info supplies IsValid and LastVersionCheckUtc, which the two checks
                    // below use.
                    var versionInfo = await _services.CheckApplicationVersion(versionName.ToApplicationVersion(), AndroidUtils.IsNetworkConnected(null));

                    if (!versionInfo.IsValid)
                    {
                        Callback(() => _baseView.OnSyncFailed("The application has a new version."));
                        Callback(() => _baseView.ApplicationUpdateRequest());
                        return;
                    }

                    // If the limit were 7, a last check 7.2 days ago gives TotalDays 7.2, which is
                    // at least 7, so the sync stops and the user is asked to log in again.
                    if ((DateTime.UtcNow - versionInfo.LastVersionCheckUtc).TotalDays >= AppConfig.OfflineLimitDays)
                    {
                        Callback(() => _baseView.OnSyncFailed("The application has been offline for a long period of time. Please login online."));
                        Callback(() => _baseView.SyncAuthenticationFailed());
                        return;
                    }

                    //do sync
                    await _services.DoSync(user.EncryptedUsernamePassword);

                    _logger.Info(Tag, $"Sync() Completed - UserId: {user.Id} Background: {background}");
                    Callback(() => _baseView.OnSyncFinish(background));
                }
                catch (Compass.SpeedLimit.Core.PMSExceptions.PmsAuthenticateUserException e)
                {
                    _logger.Error(Tag, $"OnAuthenticating() - Failed - {e.Message} ErrorCode: {e.ErrorCode}");
                    var failText = "Login Failed - try again";
                    // Codes not listed keep the generic "Login Failed - try again" text.
                    switch (e.ErrorCode)
                    {
                        case Compass.Pms.Authentication.Models.PmsErrorCode.UserBlockedOut:
                            failText = "User is locked out. Please wait 5 minutes and then enter your login details again.";
                            break;
                        case Compass.Pms.Authentication.Models.PmsErrorCode.OperationFailed:
                            failText = "Invalid username or password";
                            break;
                        case Compass.Pms.Authentication.Models.PmsErrorCode.InvalidAuthentication:
                            failText = "User does not have permission";
                            break;
                    }
                    // SyncFail already sends OnSyncFailed, so the view receives both the failure
                    // message and the re-login prompt below.
                    SyncFail(e, "Authentication failed while sync", failText);

                    //Call back to the view to warn user to log in again
                    Callback(() => _baseView.SyncAuthenticationFailed());

                }
                catch (AggregateException e)
                {
                    // Any AggregateException is treated as a connection problem, whatever it
                    // wraps.
                    SyncFail(e, "Do Sync failed by internet connection problems", "Synchronisation failed - No Internet");
                }
                catch (Exception e)
                {
                    // A cancelled inner task, which is how an HTTP timeout usually surfaces, is
                    // reported as no internet; the return skips the generic failure below.
                    if (e?.InnerException is System.Threading.Tasks.TaskCanceledException)
                    {
                        SyncFail(e, "Do Sync failed by internet connection problems", "Synchronisation failed - No Internet");
                        return;
                    }

                    SyncFail(e, "Do Sync failed", "Synchronisation failed - try again");
                }
            });

            // A view that has left drops the finish or fail callback, so the sync state is cleared here
            if (IsLeft)
                BaseActivity.IsSynchronizing = false;
        }

        /// <summary>
        /// Shared failure path: logs the message, reports the exception to Insights at Warning
        /// severity under the "Sync" key, and shows failText on the view unless it has left.
        /// </summary>
        private void SyncFail(Exception exception, string insightsMessage, string failText)
        {
            _logger.Error(Tag, $"Do Sync failed - {exception.Message}");

            Xamarin.Insights.Report(exception, new Dictionary<string, string>
            {
                { "Sync" ,$"{insightsMessage}" }
            }, Xamarin.Insights.Severity.Warning);

            Callback(() => _baseView.OnSyncFailed(failText));
        }
    }
}
