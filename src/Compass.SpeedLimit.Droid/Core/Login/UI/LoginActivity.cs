/*
 * Launcher screen that prepares app-wide services and then shows the login layout with a delayed
 * entrance animation. On each creation it starts App Center analytics and crash reporting and
 * initialises Xamarin.Essentials. It chooses landscape for extra-large screens and portrait
 * otherwise, re-arms the home screen's warning flag, resets the shared GPS listener and prints the
 * version label. The delayed animation runs from a background continuation and checks the
 * _isDestroyed flag before touching views; OnDestroy sets that flag and OnResume clears it.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Compass.SpeedLimit.Core;
using Compass.SpeedLimit.Droid.Core.Home.UI;
using Compass.SpeedLimit.Droid.Core.Login.Presenter;
using Compass.SpeedLimit.Droid.Utilities;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using AndroidX.AppCompat.App;
using Android.Views.Animations;
using Android.Views;
using Android.Widget;
using System.Threading.Tasks;
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Core.Interfaces;
using Android.Content;
using Android.Util;
using Android.Net;
using System;
using Compass.SpeedLimit.Droid.Core.Map.UI;

namespace Compass.SpeedLimit.Droid.Core.Login.UI
{
    [Activity(Label = "Speed Limit Signs",
        MainLauncher = true,
        WindowSoftInputMode = SoftInput.StateHidden,
        Icon = "@drawable/image_sign_logo",
        Theme = "@style/Theme.AppCompat.Light")]
    public class LoginActivity : AppCompatActivity
    {
        private IPmsLog _logger;
        /// <summary>
        /// Set by OnDestroy so that the delayed UI work queued in OnCreate skips the views of an
        /// activity that is gone.
        /// </summary>
        private bool _isDestroyed;
        private const string Tag = nameof(LoginActivity);

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _logger = SpeedLimitApp.Current.PmsLog;

            AppCenter.Start(AppConfig.AppCenterKey, typeof(Analytics), typeof(Crashes));

            Platform.Init(this, bundle);
            SupportActionBar.Hide();

            SpeedLimitApp.Current.PmsLog.Info(Tag, "OnCreate()");
            // ScreenLayout packs several bit fields, and masking with SizeMask isolates the size
            // class so it can be compared with SizeXlarge. Example: an extra-large tablet yields
            // SizeXlarge and gets Landscape; a normal-size phone yields a smaller value and gets
            // Portrait.
            RequestedOrientation = ((Resources.Configuration.ScreenLayout & Android.Content.Res.ScreenLayout.SizeMask) >= Android.Content.Res.ScreenLayout.SizeXlarge) ? ScreenOrientation.Landscape : ScreenOrientation.Portrait;
            SetContentView(Resource.Layout.activity_login);

            var sharedPreferences = GetSharedPreferences(SpeedLimitApp.Current.GeneralPreferencesFileName, FileCreationMode.Private);
            var editor = sharedPreferences.Edit();
            // Stores true under HomeActivity's warning key every time this screen is created.
            // Apply writes asynchronously, so OnCreate does not wait on disk.
            editor.PutBoolean(HomeActivity.ShowWarningScreenKey, true);
            editor.Apply();

            // Resets the app-wide GPS listener state each time the login screen is created.
            SpeedLimitApp.Current.SpeedLimitGpsListener.Reset();

            // The label combines the package version name with the environment label from
            // AppConfig.
            FindViewById<TextView>(Resource.Id.text_version).Text = Resources.GetString(Resource.String.app_version, GetAppVersionName(), AppConfig.EnvironmentLabel);

            var anim = AnimationUtils.LoadAnimation(this, Resource.Animation.zoom_in);
            anim.Duration = 300;
            var loginView = FindViewById(Resource.Id.layout_login);
            // The layout starts hidden so it does not appear before the zoom-in animation starts,
            // 700 ms after creation.
            loginView.Visibility = ViewStates.Invisible;

            // The continuation of Task.Delay runs on a pool thread, so all view changes are posted
            // through RunOnUiThread.
            Task.Delay(700).ContinueWith(task =>
            {
                RunOnUiThread(() =>
                {
                    if (_isDestroyed) return;

                    loginView.StartAnimation(anim);
                    loginView.Visibility = ViewStates.Visible;
                    var sdkVersion = (int)Build.VERSION.SdkInt;
                    var backgroundDrawable = sdkVersion >= (int)BuildVersionCodes.Lollipop ? Resource.Drawable.image_login_5 : Resource.Drawable.image_login_5;

                    if (sdkVersion < (int)BuildVersionCodes.Lollipop)
                        FindViewById(Resource.Id.text_label_version).SetBackgroundResource(backgroundDrawable);
                    else
                        FindViewById(Resource.Id.text_label_version).Background = Resources.GetDrawable(backgroundDrawable, Theme);
                });
            });
        }

        protected override void OnResume()
        {
            _isDestroyed = false;
            base.OnResume();
        }

        protected override void OnDestroy()
        {
            _isDestroyed = true;
            base.OnDestroy();
        }

        /// <summary>
        /// Reads the version name from the package manager. If the package is not found, it logs
        /// the error and returns null.
        /// </summary>
        private string GetAppVersionName()
        {
            try
            {
                return PackageManager.GetPackageInfo(PackageName, 0).VersionName;
            }
            catch (PackageManager.NameNotFoundException)
            {
                _logger.Error(Tag, "Version Name not found");
                return null;
            }
        }
    }
}
