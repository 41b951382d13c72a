/*
 * Runs the login flow off the UI thread: it checks the application version against the service,
 * refuses login when the last recorded version check is too old, then authenticates the user and
 * reports the outcome to the login view. Every view call goes through Callback from the base
 * presenter. Failures are not thrown back to the caller; they become a failure message on the
 * view.
 */
using Compass.Pms.Authentication.Helpers;
using Compass.Pms.Authentication.Models;
using Compass.SpeedLimit.Core;
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Core.Interfaces;
using Compass.SpeedLimit.Core.PMSExceptions;
using Compass.SpeedLimit.Droid.Core.Base.Presenter;
using Compass.SpeedLimit.Droid.Core.Login.UI;
using System;
using System.Threading.Tasks;
using Compass.SpeedLimit.Droid.Utilities;
using Compass.SpeedLimit.Core.Models;

namespace Compass.SpeedLimit.Droid.Core.Login.Presenter
{
    /// <summary>
    /// Presenter for the login screen; it holds the logger, view and services it was built with and
    /// keeps no other state.
    /// </summary>
    public class LoginPresenterImpl : AbstractPresenterImpl, ILoginPresenter
    {
        private const string Tag = nameof(LoginPresenterImpl);

        private readonly IPmsLog _logger;
        private readonly ILoginView _loginView;
        private readonly ISpeedLimitServices _services;

        public LoginPresenterImpl(IPmsLog logger, ILoginView loginView, ISpeedLimitServices services)
        {
            _logger = logger;
            _loginView = loginView;
            _services = services;
        }

        /// <summary>
        /// The caller gets no task to await, so outcomes arrive only through the view callbacks.
        /// The view first gets OnAuthenticating, then one of ApplicationUpdateRequest, OnLoginFail
        /// or OnLoginSuccess.
        /// </summary>
        public async void Login(Model.UserLogin userLogin, string versionName)
        {
            await Task.Run(async () =>
            {
                _logger.Info(Tag, $"{nameof(Login)} with username = {userLogin.UserName}");
                Callback(() => _loginView.OnAuthenticating());

                try
                {
                    // The version check runs before authentication, so an invalid build never
                    // reaches AuthenticateUser.
                    var info = await _services.CheckApplicationVersion(versionName.ToApplicationVersion(), AndroidUtils.IsNetworkConnected());
                    if (!info.IsValid)
                    {
                        Callback(() => _loginView.ApplicationUpdateRequest());
                        return;
                    }

                    // Time since the last recorded version check. Example: if
                    // AppConfig.OfflineLimitDays were 7 and the last check was 7.5 days ago,
                    // TotalDays is 7.5, the >= test passes and login is refused with the offline
                    // message; at exactly 7.0 days it is refused too.
                    var delta = DateTime.UtcNow - info.LastVersionCheckUtc;

                    if (delta.TotalDays >= AppConfig.OfflineLimitDays)
                    {
                        Callback(() => _loginView.OnLoginFail("The application has been offline for a long period of time. Please login online."));
                        return;
                    }

                    var user = await _services.AuthenticateUser(userLogin.UserName, userLogin.Password);
                    _logger.Info(Tag, $"{nameof(Login)} Completed with username = {userLogin.UserName}");
                    Callback(() => _loginView.OnLoginSuccess(user));
                }
                catch (PmsAuthenticateUserException exception)
                {
                    // Authentication errors get a specific message by error code. Any code not
                    // listed in the switch keeps the generic "try again" text.
                    _logger.Error(Tag, $"OnAuthenticating() - Failed - {exception.Message} ErrorCode: {exception.ErrorCode}");

                    var msg = "Login Failed - try again";
                    switch (exception.ErrorCode)
                    {
                        case PmsErrorCode.UserIsLockedOut:
                            msg = "User is locked out for five minutes";
                            break;
                        case PmsErrorCode.WrongUserNameOrPassword:
                            msg = "Invalid username or password";
                            break;
                        case PmsErrorCode.DoesntHavePermission:
                            msg = "User does not have permission";
                            break;
                    }

                    Callback(() => _loginView.OnLoginFail(msg));
                }
                catch (Exception exception)
                {
                    // Any other failure, including one thrown by the version check, yields the
                    // generic message, and only the exception message is logged.
                    _logger.Error(Tag, "OnAuthenticating() - Failed - " + exception.Message);
                    Callback(() => _loginView.OnLoginFail("Login Failed - try again"));
                }                                
            });
        }
    }
}
