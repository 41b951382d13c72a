/*
 * Main signed-in screen, hosting a home fragment. It records that the first run is done, wires the
 * fragment's upload button to a manual sync, and shows a warning dialog once per session start,
 * resized on tablets. Exiting requires two Back presses within two seconds. Its sync overrides run
 * the base behaviour first and then tell the fragment to enter or leave its synchronising state.
 */
using Android.App;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Compass.SpeedLimit.Droid.Core.Base.UI;
using Compass.SpeedLimit.Droid.Utilities;

namespace Compass.SpeedLimit.Droid.Core.Home.UI
{
    [Activity(Label = "Home",
              MainLauncher = false,
              Icon = "@drawable/image_sign_logo_no_background",
              Theme = "@style/Theme.SpeedLimits")]
    public class HomeActivity : BaseActivity
    {
        private const string Tag = "HomeActivity";

        public static readonly string FirstRunPreferencesKey = "first_run";
        /// <summary>
        /// Set true on logout and on a double-Back exit, and false once the warning has been shown,
        /// so the warning appears once after each of these.
        /// </summary>
        public static readonly string ShowWarningScreenKey = "show_warning_screen";

        private bool _doubleBackToExitPressedOnce;
        private IHomeFragment _homeFragment;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Logger.Info(Tag, "OnCreate()");

            SetContentView(Resource.Layout.activity_home);

            // Reaching the home screen stores the first-run flag as false.
            PreferencesUtils.PutBoolean(FirstRunPreferencesKey, false);

            // The fragment declared in activity_home is cast to IHomeFragment, so it must
            // implement that interface.
            _homeFragment = (IHomeFragment)SupportFragmentManager.FindFragmentById(Resource.Id.home_fragment);

            // Button presses go through the same Sync checks as the menu item, as a manual sync.
            _homeFragment.UploadButtonClick += () => Sync(false);

            if (PreferencesUtils.GetBoolean(ShowWarningScreenKey, true))
            {
                DisplayWarningScreen();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            Xamarin.Insights.Track("Home Activity", new System.Collections.Generic.Dictionary<string, string> { { SpeedLimitUtilities.GetInsightsTrackKey(), "Showing Home Screen" } });
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            Logger.Info(Tag, "OnCreateOptionsMenu");
            MenuInflater.Inflate(Resource.Menu.menu_home, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override void OnBackPressed()
        {
            Logger.Info(Tag, "OnBackPressed()");
            // A second press inside the window arms the warning for next time, stops GPS and lets
            // the default Back handling close the activity.
            if (_doubleBackToExitPressedOnce)
            {
                Logger.Debug(Tag, "OnBackPressed() second time in 2000 milis");

                PreferencesUtils.PutBoolean(ShowWarningScreenKey, true);
                SpeedLimitApp.Current.SpeedLimitGpsListener.StopListeningGps();
                base.OnBackPressed();
            }
            else
            {
                Logger.Debug(Tag, "OnBackPressed() Show Toast");
                _doubleBackToExitPressedOnce = true;
                Toast.MakeText(this, "Please click BACK again to exit", ToastLength.Short).Show();
                // Clears the flag after 2000 ms; for example, presses at 0 ms and 1500 ms exit,
                // while presses at 0 ms and 2500 ms only show the toast twice.
                new Handler().PostDelayed(() => _doubleBackToExitPressedOnce = false, 2000);
            }

        }

        /// <summary>
        /// RunOnUiThread runs its action at once when already on the UI thread, so the base update,
        /// which also uses it, completes before the fragment is told it is synchronising.
        /// </summary>
        public override void OnSyncStart(bool background)
        {
            RunOnUiThread(() =>
            {
                base.OnSyncStart(background);
                _homeFragment?.Synchronizing();
            });
        }

        public override void OnSyncFinish(bool background)
        {
            RunOnUiThread(() =>
            {
                base.OnSyncFinish(background);

                Logger.Info(Tag, $"OnSyncFinish() background:{background}");
                // The fragment leaves its synchronising state on both finish and failure.
                _homeFragment?.FinishSynchronizing();
            });
        }

        public override void OnSyncFailed(string message)
        {
            RunOnUiThread(() =>
            {
                base.OnSyncFailed(message);
                Logger.Info(Tag, $"OnSyncFailed() - message:{message}");
                _homeFragment?.FinishSynchronizing();
            });
        }

        private void DisplayWarningScreen()
        {
            Logger.Info(Tag, "Display Warning Dialog");
            var contentView = LayoutInflater.Inflate(Resource.Layout.dialog_warning, null, false);

            var alert = new AlertDialog.Builder(this)
                    .SetTitle(Resource.String.app_warning_title)
                    .SetIcon(Android.Resource.Drawable.IcDialogAlert)
                    .SetView(contentView)
                    .SetIcon(Android.Resource.Drawable.IcDialogAlert)
                    .SetPositiveButton(Android.Resource.String.Ok, (sender, args) => { })
                    .SetCancelable(false)
                    .Show();

            // Only tablets get a custom window size.
            if (this.IsTablet)
            {
                SetWindowSize(alert);
            }

            // Cleared after showing, so the warning is not repeated until a logout or a
            // double-Back exit sets the key again.
            PreferencesUtils.PutBoolean(ShowWarningScreenKey, false);
        }

        /// <summary>
        /// Height is always 60% of the screen. Width is 60% in Rotation0 or Rotation180, the
        /// natural orientation, and full width otherwise. For a 2560x1600 screen at Rotation0 the
        /// dialog becomes 1536x960.
        /// </summary>
        private void SetWindowSize(AlertDialog dialog)
        {
            DisplayMetrics displaymetrics = Resources.DisplayMetrics;
            int width = displaymetrics.WidthPixels;
            int height = (int)(displaymetrics.HeightPixels * 0.6);
            var displayrotation = WindowManager.DefaultDisplay.Rotation;

            if (displayrotation == SurfaceOrientation.Rotation0 || displayrotation == SurfaceOrientation.Rotation180)
            {
                width = (int)(displaymetrics.WidthPixels * 0.6);
            }

            dialog.Window.SetLayout(width, height);
        }
    }


}
