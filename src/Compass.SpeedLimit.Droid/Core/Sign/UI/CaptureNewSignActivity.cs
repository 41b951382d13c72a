/*
 * Runs the sign capture screen. It reads the launching intent to choose between a new sign and an
 * existing one, then wires the sign form's upload events so the screen closes or redisplays the
 * sign. When the layout has a map fragment, the form is linked to it and opened only after the map
 * raises its ready event; without a map, the form opens at once. Back and home presses go through
 * the form's BackPressed so an unfinished edit asks for cancellation first.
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
using Compass.SpeedLimit.Core.Entities.RefEntities;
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
    [Activity(Label = "", MainLauncher = false, Icon = "@drawable/image_sign_logo_no_background", Theme = "@style/Theme.SpeedLimits",
        WindowSoftInputMode = SoftInput.AdjustResize)]
    public class CaptureNewSignActivity : BaseActivity
    {
        private const string Tag = "CaptureNewSignActivity";
        IPmsLog _logger;
        ISignFormFragment<int, Entities.Sign> _signFormFragment;
        private SpeedLimitsMapFragment mapFormFragment;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Insights.Track("Capture New Sign", new Dictionary<string, string>() { { SpeedLimitUtilities.GetInsightsTrackKey(), "Showing the Capture new sign screen" } });
            _logger = SpeedLimitApp.Current.PmsLog;
            _logger.Info(Tag, "OnCreate()");
            ShouldAutoSync = false;

            Title = Intent.HasExtra("edit_sign") && Intent.Extras.GetBoolean("edit_sign") ? "Edit Sign" : "New Sign";
            // Without an edit_sign extra, signId is -1, which the handlers below treat as a new
            // sign. Any edit_sign extra, even false, makes it read sign_id, and Bundle.GetInt
            // gives 0 if that key is absent. Example: edit_sign=true and sign_id=12 give the title
            // "Edit Sign" and signId 12.
            int signId = Intent.HasExtra("edit_sign") ? Intent.Extras.GetInt("sign_id") : -1;

            SetContentView(Resource.Layout.activity_capture_new_sign);

            mapFormFragment = (SpeedLimitsMapFragment)SupportFragmentManager.FindFragmentById(Resource.Id.speedLimitsMap);

            var signFormLocationFragment = (SignFormLocationFragment)SupportFragmentManager.FindFragmentById(Resource.Id.signFormLocationFragment);
            // The location fragment may be absent from this layout, hence the null-conditional
            // call. It receives the map fragment, which may itself be null here.
            signFormLocationFragment?.SetMapFragment(mapFormFragment);

            _signFormFragment = (ISignFormFragment<int, Entities.Sign>)SupportFragmentManager.FindFragmentById(Resource.Id.signFormFragment);
            _signFormFragment.OnSignUploadSuccess += (upload) => { Finish(); };
            // A deletion closes the screen only on non-tablet devices; on tablets the activity
            // stays open.
            _signFormFragment.OnSignUploadDeleted += (deleted) => { if (!IsTablet) { Finish(); } };
            // Cancelling a new sign (signId -1) closes the screen. Cancelling an edit reloads the
            // stored sign by id instead, returning the form to view mode.
            _signFormFragment.OnSignUploadCanceled += (canceled) => { if (signId == -1) { Finish(); } else { _signFormFragment.ShowSignScreen(signId); } };

            if (mapFormFragment == null)
            {
                if (signId == -1) { _signFormFragment.NewSignScreen(); } else { _signFormFragment.ShowSignScreen(signId); }
            }
            else
            {
                mapFormFragment.SetSignFormFragment(_signFormFragment);
                mapFormFragment.OnReadyEvt += () =>
                {
                    _logger.Info(Tag, $"OnReadyEvt()");
                    _signFormFragment.NewSignScreen();
                };
            }

            MemoryManagerUtils.InvokeGCCollect(true);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (resultCode == Result.Ok)
            {
                // Only an Ok result with a non-empty map_location extra is used. The JSON becomes
                // a MapLocation for the map, and it is ignored when there is no map fragment.
                string locationJson = data.GetStringExtra("map_location");
                if (!string.IsNullOrEmpty(locationJson))
                {
                    Core.Map.Model.MapLocation location = JsonConvert.DeserializeObject<Core.Map.Model.MapLocation>(locationJson);
                    mapFormFragment?.LocationSelectionScreen(location);
                }
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home is treated like back. If the form shows its cancel dialog instead, false is
            // returned and the activity stays open.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                bool back = _signFormFragment.BackPressed();
                if (back)
                {
                    this.Finish();
                    return true;
                }
                return false;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            _logger.Info(Tag, $"OnBackPressed()");
            // While editing, the form shows its cancel dialog and returns false, so the base
            // handling that closes the activity is skipped.
            bool back = _signFormFragment.BackPressed();
            if (back)
            {
                base.OnBackPressed();
            }
        }
    }
}
