/*
 * Shared base for signed-in screens. It sends the user to login when there is no current user,
 * fixes orientation by screen size, starts and stops GPS listening on resume and pause, and owns
 * the sync flow. Sync applies the auto-sync and Wi-Fi-only preferences and a network check before
 * handing off to a BasePresenterImpl. The presenter calls back through the IBaseView methods,
 * which run on the UI thread, update the static IsSynchronizing flag and the upload menu item, and
 * drive a progress dialog for manual syncs. It also handles the options menu: settings, logout,
 * about and help dialogs, and the store update prompt.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Fragment.App;
using Compass.Pms.Authentication.Models;
using Compass.SpeedLimit.Core;
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Core.Interfaces;
using Compass.SpeedLimit.Core.Models;
using Compass.SpeedLimit.Core.PMSExceptions;
using Compass.SpeedLimit.Droid.Core.Base.Presenter;
using Compass.SpeedLimit.Droid.Core.Home.UI;
using Compass.SpeedLimit.Droid.Core.Login.UI;
using Compass.SpeedLimit.Droid.Core.Settings.UI;
using Compass.SpeedLimit.Droid.CustomLayout;
using Compass.SpeedLimit.Droid.Utilities;
using Java.Lang;
using Exception = System.Exception;

namespace Compass.SpeedLimit.Droid.Core.Base.UI
{
    public abstract class BaseActivity : FragmentActivity, IBaseView
    {
        private const string Tag = "BaseActivity";

        /// <summary>
        /// Preference keys read by Sync; when unset, auto sync counts as on and Wi-Fi-only counts
        /// as off.
        /// </summary>
        public static readonly string AutoSyncKey = "pref_auto_upload";
        public static readonly string UploadOnWifiKey = "pref_upload_only_wifi";

        /// <summary>
        /// Subclasses can set this to false to skip the background sync attempted on every resume.
        /// </summary>
        protected bool ShouldAutoSync = true;
        protected IPmsLog Logger;

        private IBasePresenter _basePresenter;
        private CustomProgressBar _syncProgressBar;

        /// <summary>
        /// Static, so one flag is shared by every activity instance: a sync started on one screen
        /// blocks new syncs from any other until a finish or fail callback, or the presenter after
        /// leaving, clears it.
        /// </summary>
        protected internal static bool IsSynchronizing;
        private IMenuItem _uploadMenuItem;
        protected bool IsTablet;

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            Logger = SpeedLimitApp.Current.PmsLog;
            Logger.Info(Tag, "On create()");

            // A missing user or a user with Id 0 starts login and finishes this activity; the rest
            // of OnCreate still runs, so the fields below are set anyway.
            if (SpeedLimitApp.Current.CurrentUser == null || SpeedLimitApp.Current.CurrentUser.Id == 0)
            {
                //Log Out
                StartActivity(new Intent(this, typeof(LoginActivity)));
                Finish();
            }

            //Detect if is a tablet
            IsTablet = (Resources.Configuration.ScreenLayout & ScreenLayout.SizeMask) >= ScreenLayout.SizeXlarge;
            // Screens whose size class is extra large count as tablets and are locked to
            // landscape; all others are locked to portrait.
            RequestedOrientation = IsTablet ? ScreenOrientation.Landscape : ScreenOrientation.Portrait;
            

            _syncProgressBar = CreateProgressDialog();
            // The presenter receives this activity as its view, so its sync results come back
            // through the IBaseView overrides below.
            _basePresenter = new BasePresenterImpl(Logger, this, SpeedLimitApp.Current.Services);
        }

        protected override void OnResume()
        {
            Logger.Info(Tag, "On Resume()");
            // GPS listening starts here and stops in OnPause, so it is active only while the
            // activity is in the foreground.
            SpeedLimitApp.Current.SpeedLimitGpsListener.StartListeningGps(this);
            base.OnResume();

            // Every resume attempts a background sync. Sync drops it when a sync is already
            // running, auto sync is off, Wi-Fi is required but absent, or there is no network.
            if (ShouldAutoSync)
                Sync(true);
        }

        protected override void OnPause()
        {
            SpeedLimitApp.Current.SpeedLimitGpsListener.StopListeningGps();
            base.OnPause();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            Logger.Info(Tag, "OnCreateOptionsMenu()");

            MenuInflater.Inflate(Resource.Menu.menu_main, menu);
            // Keeps the sync item so RefreshUploadMenuItem can change its title and enabled state;
            // until the menu is created the field is null and refreshes do nothing.
            _uploadMenuItem = menu.FindItem(Resource.Id.upload_sample_instruction_item);

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            Logger.Info(Tag, "OnPrepareOptionsMenu()");
            // Re-applies the current sync state each time the menu is prepared.
            RefreshUploadMenuItem();
            return base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Logger.Info(Tag, $"OnOptionsItemSelected: {item.TitleFormatted}");

            switch (item.ItemId)
            {
                case Resource.Id.settings_item:
                    AppCenterEventUtil.AddEvent("SettingsMenuItemClicked", null);
                    StartActivity(typeof(SettingsActivity));
                    break;
                case Resource.Id.log_out_item:
                    AppCenterEventUtil.AddEvent("LogOutMenuItemClicked", null);
                    DisplayLogoutAlertDialog();
                    break;
                case Resource.Id.upload_sample_instruction_item:
                    AppCenterEventUtil.AddEvent("SyncMenuItemClicked", null);
                    // A manual sync, unlike the automatic one, shows the progress dialog and the
                    // no Wi-Fi or no internet toasts.
                    Sync(false);
                    break;
                case Resource.Id.about_item:
                    AppCenterEventUtil.AddEvent("AboutMenuItemClicked", null);
                    DisplayAboutDialog();
                    break;
                case Resource.Id.help_item:
                    AppCenterEventUtil.AddEvent("HelpMenuItemClicked", null);
                    DisplayHelpDialog();
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        public virtual void OnSyncStart(bool background)
        {

            // Moves to the UI thread because the presenter calls this from a pool task.
            RunOnUiThread(() =>
            {
                Logger.Info(Tag, $"OnSyncStart in background: {background}");
                IsSynchronizing = true;
                RefreshUploadMenuItem();

                // Background syncs only update the menu item; no progress dialog is shown.
                if (background)
                    return;

                _syncProgressBar.Show();
                // Simulated progress on a pool thread. Each pass computes (m - 1) / m * 100 with m
                // growing by 0.00001, so the value climbs fast and then slows toward 100 without
                // reaching it in practice; for example m = 2 gives 50 and m = 10 gives 90. It
                // writes only when the whole-number value rises, and the loop ends once the dialog
                // is dismissed.
                Task.Run(() =>
                {
                    var maxProgress = 1.0;
                    var lastProgress = 0;

                    while (_syncProgressBar.IsShowing && _syncProgressBar.Progress < _syncProgressBar.Max)
                    {
                        int progress = (int)((maxProgress - 1.0) / maxProgress * 100);
                        if (progress > lastProgress)
                        {
                            lastProgress = progress;
                            _syncProgressBar.Progress = progress;
                        }

                        maxProgress = maxProgress + 0.00001;
                    }

                });

            });
        }

        public virtual void OnSyncFinish(bool background)
        {
            RunOnUiThread(() =>
            {
                Logger.Info(Tag, $"OnSyncFinish in background: {background}");
                // Clearing the shared flag lets a new sync start, and the refresh re-enables the
                // menu item.
                IsSynchronizing = false;
                RefreshUploadMenuItem();

                // Also reached after background syncs, where the dialog was never shown.
                _syncProgressBar.Dismiss();
            });
        }

        public virtual void OnSyncFailed(string message)
        {
            RunOnUiThread(() =>
            {
                Logger.Info(Tag, "OnSyncFailed: " + message);
                IsSynchronizing = false;
                RefreshUploadMenuItem();

                _syncProgressBar.Dismiss();

                // The presenter's text is shown as a short toast, for example "Synchronisation
                // failed - No Internet".
                Toast.MakeText(this, message, ToastLength.Short).Show();
            });
        }

        /// <summary>
        /// Non-cancelable prompt whose only button logs the user out. The presenter raises it for
        /// authentication errors and when the offline limit is exceeded.
        /// </summary>
        public void SyncAuthenticationFailed()
        {
            RunOnUiThread(() =>
            {
                var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                builder.SetTitle(Resource.String.authentication_error_required);
                builder.SetMessage(Resource.String.authentication_error);
                builder.SetCancelable(false);
                builder.SetPositiveButton(Resource.String.ok, (sender, args) =>
                {
                    LogOut();
                });
                builder.Show();
            });
        }

        /// <summary>
        /// Returns true only when the sync was handed to the presenter. It returns false when a
        /// sync is already running, when a background sync meets auto sync turned off, when Wi-Fi
        /// is required but absent, or when there is no network. The checks run in this order, so a
        /// manual sync ignores the auto-sync setting.
        /// </summary>
        protected bool Sync(bool background)
        {
            Logger.Info(Tag, $"Sync in background: {background}");
            AppCenterEventUtil.AddEvent("UploadButtonClicked", null);

            if (IsSynchronizing)
                return false;

            if (!PreferencesUtils.GetBoolean(AutoSyncKey, true) && background)
                return false;

            //Only manual upload to notify of no wifi
            if (!background && PreferencesUtils.GetBoolean(UploadOnWifiKey, false) && !AndroidUtils.IsWifiConnected(this))
            {
                Toast.MakeText(this, "No Wi-Fi connected", ToastLength.Short).Show();
                return false;
            }

            //Auto sync always waits for wifi if setting is on
            if (background && PreferencesUtils.GetBoolean(UploadOnWifiKey, false) && !AndroidUtils.IsWifiConnected(this))
                return false;

            // Even when the Wi-Fi rule passes or does not apply, some network is still needed;
            // only manual syncs get a toast when none is found.
            var isNetworkConnected = AndroidUtils.IsNetworkConnected(this);
            if (isNetworkConnected)
                _basePresenter.Sync(SpeedLimitApp.Current.CurrentUser, background, GetAppVersionName());
            else if (!background)
                Toast.MakeText(this, "No internet connection", ToastLength.Short).Show();

            return isNetworkConnected;
        }

        private CustomProgressBar CreateProgressDialog()
        {
            // Created once in OnCreate and reused for every manual sync; a Max of 100 matches the
            // percentage values written by the progress loop in OnSyncStart.
            var progressDialog = new CustomProgressBar(this);
            progressDialog.SetTitle("Synchronising ...");
            progressDialog.SetMessage("Synchronising in progress ...");
            progressDialog.Progress = 0;
            progressDialog.Max = 100;

            return progressDialog;
        }

        private void DisplayLogoutAlertDialog()
        {
            Logger.Info(Tag, "Display Log Out Dialog");

            new AlertDialog.Builder(this).SetTitle("Log Out")
                                         .SetIcon(Android.Resource.Drawable.IcMenuCloseClearCancel)
                                         .SetMessage("Are you sure you want to log out?")
                                         .SetPositiveButton(Resource.String.yes,
                                         (sender, args) =>
                                         {
                                             LogOut();
                                         })
                                         .SetNegativeButton(Resource.String.no, (sender, args) => { })
                                         .SetCancelable(false)
                                         .Show();
        }

        /// <summary>
        /// Clears the current user, stops GPS and arms the warning screen for the next visit to the
        /// home screen. It then starts login as a new task with the back stack cleared, so Back
        /// cannot return to signed-in screens.
        /// </summary>
        private void LogOut()
        {
            SpeedLimitApp.Current.CurrentUser = null;
            SpeedLimitApp.Current.SpeedLimitGpsListener.StopListeningGps();
            PreferencesUtils.PutBoolean(HomeActivity.ShowWarningScreenKey, true);

            var intent = new Intent(this, typeof(LoginActivity));
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
            StartActivity(intent);
            Finish();
        }

        private void RefreshUploadMenuItem()
        {
            // The title and enabled state both follow IsSynchronizing; the null checks cover calls
            // made before the options menu exists.
            if (_uploadMenuItem != null)
                _uploadMenuItem.SetTitle(IsSynchronizing ? "Synchronising ..." : Resources.GetString(Resource.String.sync));
            _uploadMenuItem?.SetEnabled(!IsSynchronizing);

        }

        private void DisplayHelpDialog()
        {
            var contentView = LayoutInflater.Inflate(Resource.Layout.dialog_help, null);
            contentView.FindViewById<WebView>(Resource.Id.help_webview).LoadUrl("file:///android_asset/help.html");
            new AlertDialog.Builder(this).SetTitle(Resource.String.help_title)
                                         .SetIcon(Android.Resource.Drawable.IcMenuHelp)
                                         .SetView(contentView)
                                         .SetPositiveButton(Resource.String.ok,
                                         (sender, args) => { })
                                         .Show();
        }

        private void DisplayAboutDialog()
        {
            var contentView = LayoutInflater.Inflate(Resource.Layout.dialog_about, null);
            var tvVersion = contentView.FindViewById<TextView>(Resource.Id.tvVersion);
            var tvCountry = contentView.FindViewById<TextView>(Resource.Id.tvCountry);
            var tvDisplayDetails = contentView.FindViewById<TextView>(Resource.Id.tvDisplayDetails);
            var tvDeviceDetails = contentView.FindViewById<TextView>(Resource.Id.tvDeviceDetails);
            var tvOsVersion = contentView.FindViewById<TextView>(Resource.Id.tvOsVersion);
            var tvGmsVersion = contentView.FindViewById<TextView>(Resource.Id.tvGmsVersion);

            DisplayMetrics displayMetrics = new DisplayMetrics();
            // GetRealMetrics reports the full display size, including system bar areas, for the
            // display details line.
            WindowManager.DefaultDisplay.GetRealMetrics(displayMetrics);

            string gmsVersion;
            // Reads the installed Google Play services version; any failure, such as the package
            // being absent, shows "N/A".
            try
            {
                gmsVersion = PackageManager.GetPackageInfo("com.google.android.gms", 0).VersionName;
            }
            catch (Exception)
            {
                gmsVersion = "N/A";
            }

            tvVersion.Text = Resources.GetString(Resource.String.app_version_format, GetAppVersionName());
            // Shows the country saved under the login screen's key, or an empty string when none
            // is stored.
            tvCountry.Text = Resources.GetString(Resource.String.licenced_in_format, PreferencesUtils.GetString(LoginFragment.CountyPreferencesKey, ""));
            tvDisplayDetails.Text = Resources.GetString(Resource.String.display_details_format, displayMetrics.HeightPixels, displayMetrics.WidthPixels, (int)displayMetrics.Xdpi, (int)displayMetrics.Ydpi);
            tvDeviceDetails.Text = Resources.GetString(Resource.String.device_details_format, AndroidUtils.GetDeviceName(), (int)Build.VERSION.SdkInt);
            tvOsVersion.Text = Resources.GetString(Resource.String.android_version_format, Build.VERSION.Release);
            tvGmsVersion.Text = Resources.GetString(Resource.String.gms_version_format, gmsVersion);

            new AlertDialog.Builder(this).SetTitle(Resource.String.about)
                                         .SetIcon(Android.Resource.Drawable.IcMenuInfoDetails)
                                         .SetView(contentView)
                                         .SetPositiveButton(Resource.String.ok,
                                         (sender, args) => { })
                                         .Show();
        }

        /// <summary>
        /// Logs when the package is not found and then returns null; Sync passes that value on to
        /// the presenter's version check.
        /// </summary>
        protected string GetAppVersionName()
        {
            try
            {
                return PackageManager.GetPackageInfo(PackageName, 0).VersionName;
            }
            catch (PackageManager.NameNotFoundException e)
            {
                Logger.Error(Tag, "Version Name not found");
            }

            return null;
        }

        /// <summary>
        /// Non-cancelable dialog raised when the version check reports the app as outdated; OK
        /// opens the store link in a new task with the stack cleared and finishes this activity.
        /// </summary>
        public void ApplicationUpdateRequest()
        {
            RunOnUiThread(() =>
            {
                new AlertDialog.Builder(this).SetTitle("Update available").SetMessage("The application has a new version.\nPlease update it in the Google Play Store!").SetCancelable(false)
                    .SetPositiveButton("OK", (sender, args) =>
                    {
                        var intent = new Intent(Intent.ActionView);
                        intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                        intent.SetData(Android.Net.Uri.Parse(AppConfig.GooglePlayStoreUrl));
                        StartActivity(intent);
                        Finish();
                    })
                    .Show();
            });
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Marks the presenter as left after destruction, so callbacks from a sync still
            // running are dropped; the presenter then clears IsSynchronizing itself when its task
            // ends.
            if(_basePresenter is IAbstractPresenter pres)
                pres.OnLeaving();
        }
    }
}
