/*
 * Shows a map where the user picks a location, then hands that location back to the activity that
 * opened this one. The starting location arrives as JSON in the "map_location" extra. It is given
 * to the map fragment only once the fragment raises its ready event. Each location the fragment
 * reports is kept and logged as an analytics event. Leaving through the up button or back press
 * builds the result: Canceled if no location was set, otherwise Ok with the last location
 * serialized under the same extra key.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Fragment.App;
using Android.Views;
using Compass.SpeedLimit.Droid.Core.Base.UI;
using Compass.SpeedLimit.Droid.Core.Map.Model;
using Newtonsoft.Json;
using Compass.SpeedLimit.Droid.Utilities;
using System.Collections.Generic;

namespace Compass.SpeedLimit.Droid.Core.Map.UI
{
    [Activity(Label = "Location",
     WindowSoftInputMode = SoftInput.StateHidden,
     Icon = "@drawable/image_sign_logo_no_background",
     Theme = "@style/Theme.SpeedLimits")]
    public class LocationMapActivity : BaseActivity
    {
        /// <summary>
        /// The same key is used to read the incoming location and to write the returned one.
        /// </summary>
        private const string MapLocationExtra = "map_location";

        private SpeedLimitsMapFragment mapFormFragment;
        private MapLocation _currentMapLocation;

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            ActionBar.SetDisplayHomeAsUpEnabled(true);
            SetContentView(Resource.Layout.map_form);

            var locationString = Intent.GetStringExtra(MapLocationExtra);
            var mapLocation = JsonConvert.DeserializeObject<MapLocation>(locationString);

            mapFormFragment = (SpeedLimitsMapFragment)SupportFragmentManager.FindFragmentById(Resource.Id.map_form_fragment);
            // The location is not passed straight away; it is handed over only when the fragment
            // raises OnReadyEvt.
            mapFormFragment.OnReadyEvt += () =>
            {
                mapFormFragment.LocationSelectionScreen(mapLocation);
            };
            mapFormFragment.OnSetLocation += SetLocation;
        }

        /// <summary>
        /// Each call overwrites the stored location, so only the most recent one is returned when
        /// the screen closes.
        /// </summary>
        private void SetLocation(MapLocation location)
        {
            _currentMapLocation = location;
            var eventName = "SetLocationButtonClicked";
            var data = new Dictionary<string, string>
            {
                { "IsLocationAdjusted", $"{location.AdjustedLocation}" },
                { "Accuracy", $"{location.Accuracy}" },
            };

            AppCenterEventUtil.AddEvent(eventName, data);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // The result has to be set before Finish so that it goes back to the caller.
                SetResult();
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            // The result is set before base.OnBackPressed, because the base call closes the
            // activity.
            SetResult();
            base.OnBackPressed();
        }

        private void SetResult()
        {
            Intent returnIntent = new Intent();
            // If no location was ever set, the caller receives Canceled with an empty intent.
            if (_currentMapLocation == null)
            {
                SetResult(Result.Canceled, returnIntent);
                return;
            }

            var locationString = JsonConvert.SerializeObject(_currentMapLocation);
            returnIntent.PutExtra(MapLocationExtra, locationString);
            SetResult(Result.Ok, returnIntent);

            // The returned location is also pinned on the map.
            mapFormFragment.SetCurrentPin(_currentMapLocation);
        }
    }
}
