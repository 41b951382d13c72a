/*
 * Runs a combined map and sign form screen for viewing, editing and deleting existing signs. The
 * map's ready event shows an empty form. Every upload event from the form leads to
 * InitialStatusScreen, which stores the sign to display and, after a save or delete, tries a sync
 * first. If that call returns true, OnSyncFinish later shows the stored sign on the UI thread;
 * otherwise the form and map update at once.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using AndroidX.Fragment.App;

using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Core.Interfaces;
using Compass.SpeedLimit.Droid.Core.Base.UI;
using Compass.SpeedLimit.Droid.Core.Home.UI;
using Compass.SpeedLimit.Droid.Core.Map.UI;
using Compass.SpeedLimit.Droid.Core.Sign.UI.SignForm;
using Compass.SpeedLimit.Droid.Utilities;

using Newtonsoft.Json;

using System.Collections.Generic;

using Xamarin;

namespace Compass.SpeedLimit.Droid.Core.Sign.UI
{
    [Activity(Label = "View & Edit Sign", WindowSoftInputMode = SoftInput.AdjustResize,
        MainLauncher = false, Icon = "@drawable/image_sign_logo_no_background", Theme = "@style/Theme.SpeedLimits", ParentActivity =typeof(HomeActivity))]
    public class ViewEditSignActivity : BaseActivity
    {
        private const string Tag = "ViewEditSignActivity";
        IPmsLog _logger;
        ISignFormFragment<int, Entities.Sign> _signFormFragment;
        Core.Map.UI.ISpeedLimitsMapFragment _mapFormFragment;
        Entities.Sign _currentSignDisplayed;
        private SignFormLocationFragment signFormLocationFragment;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Insights.Track("View Edit Sign Activity", new Dictionary<string, string>() { { SpeedLimitUtilities.GetInsightsTrackKey(), "Showing the View and Edit Signs Screen" } });
            _logger = SpeedLimitApp.Current.PmsLog;
            _logger.Info(Tag, $"OnCreate()");

            ShouldAutoSync = false;

            SetContentView(Resource.Layout.activity_view_edit_signs);

            signFormLocationFragment = (SignFormLocationFragment)SupportFragmentManager.FindFragmentById(Resource.Id.signFormLocationFragment);

            _mapFormFragment = (SpeedLimitsMapFragment)SupportFragmentManager.FindFragmentById(Resource.Id.speedLimitsMap);
            // Nothing is selected at start: a null sign without a sync shows the form's no-sign
            // layout once the map is ready.
            _mapFormFragment.OnReadyEvt += () => { _logger.Info(Tag, $"OnReadyEvt()"); InitialStatusScreen(null, false); };

            // The cast gives null when the layout has no form fragment, so the handlers and the
            // later calls check for it.
            _signFormFragment = (SignFormFragment)SupportFragmentManager.FindFragmentById(Resource.Id.signFormFragment);
            if (_signFormFragment != null)
            {
                // A save shows the uploaded sign after syncing, a cancel shows the sign again
                // without syncing, and a delete clears the selection and syncs.
                _signFormFragment.OnSignUploadSuccess += (upload) => { _logger.Info(Tag, $"OnSignUploadSucess()"); InitialStatusScreen(upload, true); };
                _signFormFragment.OnSignUploadCanceled += (canceled) => { _logger.Info(Tag, $"OnSignUploadCanceled()"); InitialStatusScreen(canceled, false); };
                _signFormFragment.OnSignUploadDeleted += (deletedSign) => { _logger.Info(Tag, $"OnSignUploadDeleted()"); InitialStatusScreen(null, true); };
            }

            _mapFormFragment.SetSignFormFragment(_signFormFragment);
            _mapFormFragment.OnSetLocation += _mapFormFragment_OnSetLocation;
            signFormLocationFragment?.SetMapFragment(_mapFormFragment);

            MemoryManagerUtils.InvokeGCCollect(false);
        }

        private void _mapFormFragment_OnSetLocation(Core.Map.Model.MapLocation location)
        {
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Only an Ok result with a non-empty map_location extra is used; its JSON becomes a
            // MapLocation for the map's location selection.
            if (resultCode == Result.Ok)
            {
                string locationJson = data.GetStringExtra("map_location");
                if (!string.IsNullOrEmpty(locationJson))
                {
                    Core.Map.Model.MapLocation location = JsonConvert.DeserializeObject<Core.Map.Model.MapLocation>(locationJson);
                    _mapFormFragment.LocationSelectionScreen(location);
                }
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                if (_signFormFragment == null)
                {
                    return false;
                }
                // Home returns true (handled) when the form intercepts it to show the cancel
                // dialog, and false otherwise. This method never closes the activity itself.
                return !_signFormFragment.BackPressed();
            }
            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            _logger.Info(Tag, $"OnBackPressed()");
            // With no form fragment, back works as usual. Otherwise the activity closes only when
            // the form is not in edit mode.
            if (_signFormFragment == null)
            {
                base.OnBackPressed();
                return;
            }
            bool back = _signFormFragment.BackPressed();
            if (back)
                base.OnBackPressed();
        }

        void InitialStatusScreen(Entities.Sign sign, bool sync)
        {
            _logger.Info(Tag, $"InitialStatusScreen() SingId: {sign?.Id} Sync: {sync}");

            _currentSignDisplayed = sign;
            if (sync)
            {
                // A true result from Sync(true) ends the method here and leaves the display to
                // OnSyncFinish. A false result falls through and shows the sign now.
                if (Sync(true))
                {
                    return;
                }
            }
            // A null sign becomes id -1, which the form shows as the no-sign layout. Example:
            // after saving sign 7 with Sync returning false, the form loads id 7 and the map shows
            // that sign.
            _signFormFragment?.ShowSignScreen(_currentSignDisplayed?.Id ?? -1);
            _mapFormFragment.ViewSignScreen(_currentSignDisplayed);
        }

        public override void OnSyncFinish(bool background)
        {
            // This runs on the UI thread because it updates views. It reads _currentSignDisplayed
            // as stored by the last InitialStatusScreen call.
            RunOnUiThread(() =>
            {
                base.OnSyncFinish(background);
                _signFormFragment?.ShowSignScreen(_currentSignDisplayed?.Id ?? -1);
                _mapFormFragment.ViewSignScreen(_currentSignDisplayed);
            });
        }
    }
}
