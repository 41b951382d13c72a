/*
 * Holds the location part of a sign form. It keeps one MapLocation, which is filled either by an
 * embedded map fragment's OnSetLocation event or by a LocationMapActivity started for a result,
 * and hands it out as a SignLocation. The new, edit and show screen methods switch which layouts
 * are visible, set the hint and button text, and enable or disable the controls. SetMapFragment
 * and the screen methods use views looked up in OnCreateView, so they must run after it. GetSign
 * throws SignFormException while no coordinates are set.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Util;
using Android.Views;
using Android.Widget;
using Compass.SpeedLimit.Core;
using Compass.SpeedLimit.Droid.Core.Base.Presenter;
using Compass.SpeedLimit.Droid.Core.Base.UI;
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Droid.Core.Map.Model;
using Compass.SpeedLimit.Droid.Core.Map.UI;
using Compass.SpeedLimit.Droid.Core.Sign.Exceptions;
using Compass.SpeedLimit.Droid.Core.Sign.Model;
using Compass.SpeedLimit.Droid.Utilities;
using Newtonsoft.Json;
using Color = Android.Graphics.Color;
using Compass.SpeedLimit.Core.Interfaces;

namespace Compass.SpeedLimit.Droid.Core.Sign.UI.SignForm
{
    /// <summary>
    /// Acts as the location step of the sign form: it produces a SignLocation and declares the
    /// three upload events, which this class never raises itself.
    /// </summary>
    public class SignFormLocationFragment : AbstractFragment ,ISignFormFragment<global::Compass.SpeedLimit.Core.Entities.Sign, SignLocation>
    {
        public event SignFormFragment.OnSignUploadSuccessEvent OnSignUploadSuccess;
        public event SignFormFragment.OnSignUploadCanceledEvent OnSignUploadCanceled;
        public event SignFormFragment.OnSignUploadDeletedEvent OnSignUploadDeleted;

        
        // Fragment TAD
        private const string FragmentTag = "SignFormLocationFragment";
        
        // Application Logger
        private IPmsLog _logger;

        // Map Location 
        
        private ISpeedLimitsMapFragment _mapFragment;
        
        // SignLocation View
        private View _setLocationLayout;
        
        // Get Location View
        private View _getLocationLayout;
        
        private TextView _hintLocationTextView;
        private Button _getLocationButton;
        private TextView _locationTimeInfoTextView;
        private TextView _accuracyAndAdjustInfoTimeTextView;

        /// <summary>
        /// The only state GetSign reads. It is null until a location arrives or ShowSignScreen
        /// loads a sign, and it is sent as JSON to the map activity as that activity's starting
        /// point.
        /// </summary>
        private MapLocation _mapLocation;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _logger = SpeedLimitApp.Current.PmsLog;
            _logger.Info(FragmentTag,nameof(OnCreate)+"()");
        }
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            _logger.Info(FragmentTag,nameof(OnCreateView)+"()");

            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            var rootView = inflater.Inflate(Resource.Layout.fragment_signform_location, container, false);

            _setLocationLayout = rootView.FindViewById<RelativeLayout>(Resource.Id.location_relativelayout);
            _getLocationLayout = rootView.FindViewById<LinearLayout>(Resource.Id.get_location_linearlayout);
            _hintLocationTextView = rootView.FindViewById<TextView>(Resource.Id.location_hint_textview);
            _getLocationButton = rootView.FindViewById<Button>(Resource.Id.location_button);
            _getLocationButton.Click += (sender, args) => { GetLocationBtnClick();};      
            _locationTimeInfoTextView = rootView.FindViewById<TextView>(Resource.Id.location_time_textview);     
            _accuracyAndAdjustInfoTimeTextView = rootView.FindViewById<TextView>(Resource.Id.location_accuracy_textview);
            
            // Sets the starting visibility for the no-map case: the hint is hidden and the button
            // is shown. Any map fragment set before this point is dropped.
            SetMapFragment(null);
            
            return rootView;
        }

        public void SetMapFragment(ISpeedLimitsMapFragment mapFragment)
        {
            _logger?.Info(FragmentTag, nameof(SetMapFragment) + "()");

            _mapFragment = mapFragment;
            if (mapFragment != null)
            {
                // Location picks on the embedded map reach the same handler as map activity
                // results, so both paths update the same state and text.
                _mapFragment.OnSetLocation += OnSetMapLocationChange;
            }
            
            // Hint and button are shown one at a time. With a map fragment the user picks on the
            // map, so only the hint shows. Without one, only the button shows, and it opens the
            // map activity.
            _hintLocationTextView.Visibility = _mapFragment != null ? ViewStates.Visible : ViewStates.Gone;
            _getLocationButton.Visibility = _mapFragment == null ? ViewStates.Visible : ViewStates.Gone;
        }

        public void NewSignScreen()
        {
            _logger.Info(FragmentTag, nameof(NewSignScreen) + "()");
            // Clears any earlier pick, so GetSign throws until the user sets a new location.
            _mapLocation = null;
            
            // Set Text
            _hintLocationTextView.Hint = Resources.GetString(Resource.String.set_location_hint_template, "Select");
            _getLocationButton.Text = Resources.GetString(Resource.String.get_location_button_template, "Get");

            _getLocationLayout.Visibility = ViewStates.Visible;
            
            _mapFragment?.LocationSelectionScreen();
        }
        
        public void EditSignScreen()
        {
            _logger.Info(FragmentTag, nameof(EditSignScreen) + "()");

            
            // Set Text
            _getLocationLayout.Visibility = ViewStates.Visible;
            _setLocationLayout.Visibility = ViewStates.Gone;
            _hintLocationTextView.Hint = Resources.GetString(Resource.String.set_location_hint_template, "Update");
            _getLocationButton.Text = Resources.GetString(Resource.String.get_location_button_template, "Update");

                // Passes the current location so the map starts at it. The value may be null if
                // nothing was loaded.
                _mapFragment?.LocationSelectionScreen(_mapLocation);

                // Re-enables the controls that ShowSignScreen disabled for read-only display.
                _setLocationLayout.SetViewAndChildrenEnabled(true);
                _getLocationButton.SetViewAndChildrenEnabled(true);
        }
        
        public void ShowSignScreen(global::Compass.SpeedLimit.Core.Entities.Sign sign)
        {
            _logger?.Info(FragmentTag,nameof(ShowSignScreen)+"()");
            
            // Read-only mode: the controls stay disabled until EditSignScreen turns them on again.
            _setLocationLayout.SetViewAndChildrenEnabled(false);
            _getLocationButton.SetViewAndChildrenEnabled(false);
            
            if (sign == null)
            {
                _mapLocation = null;
            }
            else
            {
                // Copies only the coordinates and the adjusted flag from the sign. The time and
                // accuracy text views are not refreshed here.
                _mapLocation = new MapLocation()
                {
                    Location = new Coordinates(sign.Latitude, sign.Longitude),
                    AdjustedLocation = sign.IsLocationAdjusted,
                };
            }

            _getLocationLayout.Visibility = ViewStates.Visible;
            _setLocationLayout.Visibility = ViewStates.Gone;
            _hintLocationTextView.Hint = Resources.GetString(Resource.String.set_location_hint_template, "Update");
            _getLocationButton.Text = Resources.GetString(Resource.String.get_location_button_template, "Update");
        }

        public SignLocation GetSign()
        {
            _logger.Info(FragmentTag, nameof(GetSign) + "()");

            // Example: if _mapLocation is null, Latitude and Longitude are null and IsAdjusted is
            // false, so the validation below throws.
            return CheckInputValidation(new SignLocation()
            {
                Latitude = _mapLocation?.Location?.Latitude,
                Longitude = _mapLocation?.Location?.Longitude,
                IsAdjusted = _mapLocation != null && _mapLocation.AdjustedLocation,
            });
        }

        public bool BackPressed()
        {
            // Always throws NotSupportedException, so back handling must not be sent to this
            // fragment. The log text uses the GetSign name.
            _logger.Info(FragmentTag, nameof(GetSign) + "() - Should fail");

            throw new NotSupportedException();
        }

        private void GetLocationBtnClick()
        {
            // A null _mapLocation serializes to the JSON literal null, which the activity receives
            // as an empty start.
            var mapLocationJson = JsonConvert.SerializeObject(_mapLocation);

            var intent = new Intent(Activity, typeof(LocationMapActivity));
            intent.PutExtra("map_location", mapLocationJson);
            // Request code 1 is the value OnActivityResult checks before reading the result.
            StartActivityForResult(intent,1);
        }

        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            //Location Map Fragment
            if (requestCode == 1)
            {
                if (resultCode == (int) Result.Ok)
                {
                    // The result extra uses the same "map_location" key as the outgoing intent,
                    // and its JSON is read back as a MapLocation.
                    var stringExtra = data.GetStringExtra("map_location");
                    var newMapLocation = JsonConvert.DeserializeObject<MapLocation>(stringExtra);
                   
                    OnSetMapLocationChange(newMapLocation);
                }

                // A cancel only shows a toast and leaves the current location unchanged. Other
                // result codes are ignored.
                if (resultCode == (int) Result.Canceled)
                {
                    Toast.MakeText(Activity, "Map Location: Canceled", ToastLength.Long).Show();
                }
                
            }
        }

         private SignLocation CheckInputValidation(SignLocation signLocation)
         {
             _logger.Info(FragmentTag, nameof(CheckInputValidation)+"() Location: " + signLocation.Latitude +","+ signLocation.Longitude);
             // Throws if either coordinate is missing. A coordinate of 0 passes, because only
             // HasValue is checked.
             if (!signLocation.Longitude.HasValue || !signLocation.Latitude.HasValue)
             {
                 throw new SignFormException("Please set your location");
             }

             return signLocation;
         }

         private void OnSetMapLocationChange(MapLocation location)
         {
             // The location is dereferenced without a null check, so callers must pass a non-null
             // value.
             _logger.Info(FragmentTag, nameof(OnSetMapLocationChange)+"() Location: " + location.Location);

             _mapLocation = location;
             _locationTimeInfoTextView.Text = Resources.GetString(Resource.String.set_location_time_template,
                 _mapLocation.SetLocationTime.DateTimeToString());
             _accuracyAndAdjustInfoTimeTextView.Text = Resources.GetString(Resource.String.location_accuracy_template,
                 _mapLocation.Accuracy <= 0 ? "N/A" : _mapLocation.Accuracy + " m",
                 _mapLocation.AdjustedLocation ? "Yes" : "No");
            
             _getLocationButton.Text= Resources.GetString(Resource.String.get_location_button_template, "Update");
             
             // Reveals the layout with the time and accuracy details now that a location exists.
             _setLocationLayout.Visibility = ViewStates.Visible;
             
             // With an embedded map the get-location layout is hidden. Without one it stays
             // visible so the button can open the map again.
             if (_mapFragment != null)
             {
                 _getLocationLayout.Visibility = ViewStates.Gone;
             }
         }
/// <summary>
/// Returns no presenter; all logic for this step lives in the fragment itself.
/// </summary>
protected override IAbstractPresenter GetAbstractPresenter()
{
    return null;
}

    }
}
