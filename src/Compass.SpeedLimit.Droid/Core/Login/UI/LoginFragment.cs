using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Compass.SpeedLimit.Core;
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Core.Interfaces;
using Compass.SpeedLimit.Droid.Core.Base.Adapters;
using Compass.SpeedLimit.Droid.Core.Base.Presenter;
using Compass.SpeedLimit.Droid.Core.Base.UI;
using Compass.SpeedLimit.Droid.Core.Home.UI;
using Compass.SpeedLimit.Droid.Core.Login.Model;
using Compass.SpeedLimit.Droid.Core.Login.Presenter;
using Compass.SpeedLimit.Droid.Utilities;
using Xamarin;

namespace Compass.SpeedLimit.Droid.Core.Login.UI
{
    /// <summary>
    /// Login screen. It checks the county and credentials, requests permissions, and logs in
    /// through the presenter. It then either syncs or opens HomeActivity.
    /// </summary>
    public class LoginFragment : AbstractFragment, ILoginView, IBaseView
    {
        private const string Tag = "LoginFragment";
        /// <summary>
        /// Shared by the first permission request and by "Ask Again", so every result is handled in
        /// OnRequestPermissionsResult.
        /// </summary>
        private const int PermissionRequestId = 1;

        public static readonly string CountyPreferencesKey = "county_key";
        public static readonly string UserNameKey = "user_name_key";

        private View _loginForm;
        private View _loadingLayout;
        private View _loadingSync;
        private EditText _usernameEditText;
        private EditText _passwordEditText;
        private Spinner _countiesSpinner;
        private ISharedPreferences _preferences;
        private ILoginPresenter _loginPresenterImpl;
        private IBasePresenter _basePresenterImpl;
        private IPmsLog _logger;
        private string _countySelected;

        public override void OnCreate(Bundle savedInstanceState)
        {
            _logger = SpeedLimitApp.Current.PmsLog;
            _logger.Info(Tag, "OnCreate()");
            base.OnCreate(savedInstanceState);

            _preferences = Activity.GetSharedPreferences(SpeedLimitApp.Current.GeneralPreferencesFileName, FileCreationMode.Private);
        }

        /// <summary>
        /// Proceeds to authentication when all permissions are granted, otherwise asks again for the denied ones
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            if (requestCode == PermissionRequestId)
            {
                // Empty result arrays never count as granted. With nothing denied either, no
                // dialog is shown and login does not proceed.
                if (grantResults.Length > 0 && grantResults.Count(g => g != Permission.Granted) == 0)
                {
                    ProceedToAuthentication();
                }
                else
                {
                    List<string> deniedPermissions = new List<string>();
                    // The permissions and grantResults arrays are parallel, so the same index
                    // pairs each permission with its result.
                    for (int i = 0; i < permissions.Length; i++)
                    {
                        if (grantResults[i] != Permission.Granted)
                        {
                            deniedPermissions.Add(permissions[i]);
                        }
                    }

                    if (deniedPermissions.Count > 0)
                    {
                        ShowDialogForPermissions(deniedPermissions);
                    }
                }
            }

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        private void ShowDialogForPermissions(List<string> permissions)
        {
            AlertDialog dialog = new AlertDialog.Builder(Context).Create();
            dialog.SetTitle("Permissions");
            dialog.SetMessage("To log in all permissions must be accepted ");
            dialog.SetButton("Ask Again", (s, ev) =>
            {
                // Only the permissions that were denied are requested again.
                RequestPermissions(permissions.ToArray(), PermissionRequestId);
            });
            // Cancel just closes the dialog and leaves the user on the form.
            dialog.SetButton2("CANCEL", (s, ev) =>
            {
            });
            dialog.Show();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _logger.Info(Tag, "OnCreateView()");

            View view = inflater.Inflate(Resource.Layout.fragment_login, container, false);

            _loadingLayout = view.FindViewById(Resource.Id.loadingLayout);
            _loadingSync = view.FindViewById(Resource.Id.loadingSync);

            _usernameEditText = view.FindViewById<EditText>(Resource.Id.etUsername);
            // Prefilled with the name saved by the last login attempt.
            _usernameEditText.Text = PreferencesUtils.GetString(UserNameKey, "");
            _passwordEditText = view.FindViewById<EditText>(Resource.Id.etPassword);
            _loginForm = view.FindViewById(Resource.Id.loginForm);

            Button loginButton = view.FindViewById<Button>(Resource.Id.btnLogin);
            loginButton.Click += SubmitLoginClick;

            // Counties spinner
            HintBaseAdapter<string> countiesAdapter = new HintBaseAdapter<string>(Activity, "Please select your county", AppConfig.Counties.Keys, null);
            _countiesSpinner = view.FindViewById<Spinner>(Resource.Id.spinnerCounties);
            _countiesSpinner.Adapter = countiesAdapter;

            string prefCounty = _preferences.GetString(CountyPreferencesKey, "");
            // Restores the county saved after the last successful sync.
            _countiesSpinner.SetSelection(countiesAdapter.IndexOf(s => s == prefCounty));
            _countiesSpinner.ItemSelected += (sender, args) =>
            {
                _countySelected = countiesAdapter[args.Position];
            };

            // The county can only be chosen while none has been saved
            _countiesSpinner.Enabled = string.IsNullOrEmpty(prefCounty);

            return view;
        }

        protected override IAbstractPresenter GetAbstractPresenter()
        {
            // Null until ProceedToAuthentication creates the presenter.
            return _loginPresenterImpl as IAbstractPresenter;
        }

        /// <summary>
        /// On Authenticating - display the loading layout while the credentials are checked
        /// </summary>
        public void OnAuthenticating()
        {
            // Presenter callbacks can arrive off the UI thread. The work is marshalled to the UI
            // thread and skipped when the fragment has no activity.
            Activity?.RunOnUiThread(() =>
            {
                _logger.Info(Tag, "OnAuthenticating()");

                _loginForm.Visibility = ViewStates.Gone;
                _loadingLayout.Visibility = ViewStates.Visible;
                _loadingSync.Visibility = ViewStates.Gone;
            });
        }

        /// <summary>
        /// On Login Success - sync if required, otherwise open the home page
        /// </summary>
        public void OnLoginSuccess(User user)
        {
            Activity?.RunOnUiThread(() =>
            {
                _logger.Info(Tag, "OnLoginSuccess() UserId: " + user.Id);

                string trackName = "Login Success";
                Dictionary<string, string> trackAttributes = new Dictionary<string, string>();
                trackAttributes.Add(SpeedLimitUtilities.GetInsightsTrackKey(), "Login Sucess by user_id: " + user.Id + " County: " + _countySelected);
                Insights.Track(trackName, trackAttributes);

                SpeedLimitApp.Current.CurrentUser = user;
                Activity.GetSharedPreferences(SpeedLimitApp.Current.CurrentPreferenceFileName, FileCreationMode.Private);

                // Missing preferences count as a first run, with auto sync and Wi-Fi-only upload
                // both on.
                bool isFirstRun = PreferencesUtils.GetBoolean(HomeActivity.FirstRunPreferencesKey, true);
                bool isAutoSync = PreferencesUtils.GetBoolean(BaseActivity.AutoSyncKey, true);
                bool isUploadOnWifi = PreferencesUtils.GetBoolean(BaseActivity.UploadOnWifiKey, true);
                bool isNetworkConnected = AndroidUtils.IsNetworkConnected(Activity);
                bool isWifiConnected = AndroidUtils.IsWifiConnected(Activity);

                // A first run must sync. Without a network connection the form comes back and the
                // user stays on this screen.
                if (isFirstRun)
                {
                    if (!isNetworkConnected)
                    {
                        Toast.MakeText(Activity, "First run needs internet connection to synchronise", ToastLength.Short).Show();

                        _loginForm.Visibility = ViewStates.Visible;
                        _loadingLayout.Visibility = ViewStates.Gone;
                        _loadingSync.Visibility = ViewStates.Gone;
                        return;
                    }

                    _basePresenterImpl.Sync(user, false, GetAppVersionName());
                    return;
                }

                // Sync runs only with auto sync on and a network connection, and then only when
                // Wi-Fi-only is off or Wi-Fi is connected. Example: auto sync on, Wi-Fi-only on,
                // mobile data only, so the user goes to Home without syncing.
                if (isAutoSync && isNetworkConnected)
                {
                    if (isUploadOnWifi && isWifiConnected)
                    {
                        _basePresenterImpl.Sync(user, false, GetAppVersionName());
                        return;
                    }

                    if (!isUploadOnWifi)
                    {
                        _basePresenterImpl.Sync(user, false, GetAppVersionName());
                        return;
                    }
                }

                StartActivity(new Intent(Activity, typeof(HomeActivity)));
                Activity.Finish();
            });
        }

        /// <summary>
        /// On Login Fail - show the login form again with the error message
        /// </summary>
        public void OnLoginFail(string message)
        {
            Activity?.RunOnUiThread(() =>
            {
                _logger.Info(Tag, "OnLoginFail()");

                _loginForm.Visibility = ViewStates.Visible;
                _loadingLayout.Visibility = ViewStates.Gone;
                _loadingSync.Visibility = ViewStates.Gone;

                Toast.MakeText(Activity, message, ToastLength.Long).Show();
            });
        }

        /// <summary>
        /// Application Update Request - ask the user to update the application in the Google Play Store
        /// </summary>
        public void ApplicationUpdateRequest()
        {
            Activity?.RunOnUiThread(() =>
            {
                // Not cancellable, so the only way out is the button that opens the store.
                new AlertDialog.Builder(Activity)
                    .SetTitle("Update available")
                    .SetMessage("The application has a new version.\nPlease update it in the Google Play Store!")
                    .SetCancelable(false)
                    // open Google play store
                    .SetPositiveButton("OK", (s, ev) =>
                    {
                        Intent intent = new Intent(Intent.ActionView);
                        // The store opens as a fresh task, and the login activity then finishes.
                        intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                        intent.SetData(Android.Net.Uri.Parse(AppConfig.GooglePlayStoreUrl));
                        StartActivity(intent);
                        Activity.Finish();
                    })
                    // show it
                    .Show();
            });
        }

        /// <summary>
        /// On Sync Start - display progressbar on the Login page for better user experience
        /// </summary>
        public void OnSyncStart(bool background)
        {
            Activity?.RunOnUiThread(
             () =>
             {
                 _loginForm.Visibility = ViewStates.Gone;
                 _loadingLayout.Visibility = ViewStates.Gone;
                 _loadingSync.Visibility = ViewStates.Visible;

                 ProgressBar progressBar = _loadingSync.FindViewById<ProgressBar>(Resource.Id.progressBarSync);
                 progressBar.Progress = 0;
                 TextView progressStatus = _loadingSync.FindViewById<TextView>(Resource.Id.tvProgressStatus);

                 // This simulates progress until the presenter reports the end of the sync.
                 // currentProgress is (m-1)/m*100, with m growing by 0.000001 per pass. It reaches
                 // 50 at m=2 (a million passes) and 90 at m=10, but never 100. The loop therefore
                 // ends only when OnSyncFinish or OnSyncFailed sets Progress to Max.
                 Task.Run(() =>
                 {
                     double multipleBy = 1.0; // 1.0: to keep progress bar moving until finish download and upload in external threads by presenter
                     int progressDiscrete = 0;

                     while (progressBar.Progress < progressBar.Max)
                     {
                         int currentProgress = (int)(((multipleBy - 1) / multipleBy) * 100);
                         if (currentProgress > progressDiscrete)
                         {
                             progressDiscrete = currentProgress;
                             // One step for each new whole percent, so the bar matches
                             // currentProgress when Max is 100.
                             progressBar.IncrementProgressBy(1);

                             Activity.RunOnUiThread(
                                 () => { progressStatus.Text = progressBar.Progress + "%"; });
                         }

                         multipleBy += 0.000001;
                     }

                     // Set the progress status and progress icon visibility on the main thread
                     Activity.RunOnUiThread(
                         () => { progressStatus.Text = progressBar.Progress + "%"; });
                 });
             });
        }

        /// <summary>
        /// On Sync Finish - call when all download and upload tasks have done
        /// </summary>
        public void OnSyncFinish(bool background)
        {
            Activity?.RunOnUiThread(() =>
            {
                ProgressBar progressBar = _loadingSync.FindViewById<ProgressBar>(Resource.Id.progressBarSync);
                // Setting Progress to Max ends the progress loop started in OnSyncStart.
                progressBar.Progress = progressBar.Max;

                SetImageAndThumbnailDirectories();
                // The county is stored only after a successful sync. From then on the spinner is
                // locked.
                _preferences.Edit().PutString(CountyPreferencesKey, _countySelected).Apply();

                StartActivity(new Intent(Context, typeof(HomeActivity)));
                Activity.Finish();
            });
        }

        /// <summary>
        /// On Sync Failed - call when sync server fail
        /// </summary>
        public void OnSyncFailed(string message)
        {
            Activity?.RunOnUiThread(() =>
            {
                ProgressBar progressBar = _loadingSync.FindViewById<ProgressBar>(Resource.Id.progressBarSync);
                // Setting Progress to Max stops the progress loop even when the sync fails.
                progressBar.Progress = progressBar.Max;

                _loginForm.Visibility = ViewStates.Visible;
                _loadingLayout.Visibility = ViewStates.Gone;
                _loadingSync.Visibility = ViewStates.Gone;

                Toast.MakeText(Context, message, ToastLength.Short).Show();
            });
        }

        /// <summary>
        /// A failed sync authentication has no visible effect on this screen.
        /// </summary>
        public void SyncAuthenticationFailed()
        {
        }

        /// <summary>
        /// sets the directories needed for saving the images if not already set
        /// </summary>
        private void SetImageAndThumbnailDirectories()
        {
            _logger.Info(Tag, "SetImageAndThumbnailDirectories()");

            // Images directory
            string directoryPath = PreferencesUtils.GetString("pref_pictures_folder", "");
            // The path is chosen once and kept in preferences. Later runs reuse it and recreate
            // the folder if it has been deleted.
            if (string.IsNullOrEmpty(directoryPath))
            {
                Java.IO.File dir = new Java.IO.File(Context.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures), "SpeedLimitSignsAppPictures");
                PreferencesUtils.PutString("pref_pictures_folder", dir.Path);
                directoryPath = dir.Path;
            }

            if (!System.IO.Directory.Exists(directoryPath))
            {
                System.IO.Directory.CreateDirectory(directoryPath);
            }

            // Thumbnails directory
            directoryPath = PreferencesUtils.GetString("pref_thumbnails_folder", "");
            // Same rule as for images, with a separate folder under the same pictures directory.
            if (string.IsNullOrEmpty(directoryPath))
            {
                Java.IO.File dir = new Java.IO.File(Context.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures), "SpeedLimitsAppThumbnails");
                PreferencesUtils.PutString("pref_thumbnails_folder", dir.Path);
                directoryPath = dir.Path;
            }

            if (!System.IO.Directory.Exists(directoryPath))
            {
                System.IO.Directory.CreateDirectory(directoryPath);
            }
        }

        /// <summary>
        /// login button click listener, check permission, network connect and proceed authenticate
        /// </summary>
        private void SubmitLoginClick(object sender, EventArgs args)
        {
            _logger.Info(Tag, "Login button clicked");

            // Checks run in a fixed order: county, then credentials, then permissions, and only
            // then authentication.
            if (string.IsNullOrEmpty(_countySelected))
            {
                Toast.MakeText(Context, "Please select your county", ToastLength.Short).Show();
                return;
            }

            if (string.IsNullOrEmpty(_usernameEditText.Text) || string.IsNullOrEmpty(_passwordEditText.Text))
            {
                Toast.MakeText(Context, "Please enter your credentials", ToastLength.Short).Show();
                return;
            }

            string messageType = "Login";
            Dictionary<string, string> loginInfoAttributes = new Dictionary<string, string>();
            loginInfoAttributes.Add("Username", _usernameEditText.Text);
            loginInfoAttributes.Add("LocalAuth", _countySelected);
            AppCenterEventUtil.AddEvent(messageType, loginInfoAttributes);

            // Runs on the UI thread so that the permission request, or ProceedToAuthentication and
            // its view access, happens there after the await.
            Activity.RunOnUiThread(async () =>
            {
                var notGrantedPermissions = await AndroidUtils.GetNotGrantedPermissions();
                if (notGrantedPermissions.Count > 0)
                {
                    RequestPermissions(notGrantedPermissions.ToArray(), PermissionRequestId);
                }
                else
                {
                    ProceedToAuthentication();
                }
            });
        }

        /// <summary>
        /// Proceed the authentication when all permission required are accepted
        /// </summary>
        private void ProceedToAuthentication()
        {
            // The county is applied before the presenters are built from
            // SpeedLimitApp.Current.Services.
            SpeedLimitApp.Current.SetCounty(_countySelected);

            // save username to preferences
            PreferencesUtils.PutString(UserNameKey, _usernameEditText.Text);

            // Create login instance and notify authenticating event
            _loginPresenterImpl = new LoginPresenterImpl(_logger, this, SpeedLimitApp.Current.Services);
            _basePresenterImpl = new BasePresenterImpl(_logger, this, SpeedLimitApp.Current.Services);

            // Hide password keyboard
            InputMethodManager imm = (InputMethodManager)Context.GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(_passwordEditText.WindowToken, 0);

            // proceed authenticate
            string versionName = Activity.PackageManager.GetPackageInfo(Activity.PackageName, 0).VersionName;
            // The username is sent trimmed but was saved untrimmed. The password is sent exactly
            // as typed.
            _loginPresenterImpl.Login(new UserLogin { UserName = _usernameEditText.Text.Trim(), Password = _passwordEditText.Text }, versionName);
        }
    }
}
