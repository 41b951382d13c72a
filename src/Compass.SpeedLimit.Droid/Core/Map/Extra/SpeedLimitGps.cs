/*
 * Listens to the GPS provider and republishes each fix as a LatLng and an accuracy value through
 * two events, keeping the last position for GetCurrentPosition. Callers use StartListeningGps,
 * which first checks that GPS is enabled and may show a dialog offering the location settings;
 * StopListeningGps removes updates and drops every subscriber. An accuracy of -1 is published when
 * no usable fix is available: on start, when the provider is disabled, out of service or
 * temporarily unavailable, and on a GPS stopped event. A static flag, shared by all instances,
 * limits the dialog to one showing until Reset.
 */
using Android.App;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Compass.SpeedLimit.Core.Interfaces;

namespace Compass.SpeedLimit.Droid.Core.Map.Extra
{
    public class SpeedLimitGps : Java.Lang.Object,
        ILocationListener, GpsStatus.IListener
    {
        private const string Tag = nameof(SpeedLimitGps);

        private readonly IPmsLog _logger;
        /// <summary>
        /// Reset and a provider-disabled callback set this to true. Showing the dialog and a
        /// provider-enabled callback set it to false.
        /// </summary>
        protected static bool _showDisableGpsAlert = true;
        /// <summary>
        /// Minimum time between updates, in milliseconds. The distance setting of 0 means movement
        /// does not filter updates.
        /// </summary>
        private const int GpsTickTimeListener = 1000;
        private const int GpsTickDistanceListener = 0;

        private LocationManager _locationManager;
        private readonly Context _context;
        private LatLng _currentPosition;

        public delegate void OnLocationChangeEvent(LatLng coordinates);
        public delegate void OnAccurancyChangeEvent(float accuracy);

        public event OnLocationChangeEvent OnLocationChange;
        public event OnAccurancyChangeEvent OnAccuracyChange;

        public SpeedLimitGps(Context context, IPmsLog logger)
        {
            _logger = logger;
            _context = context;
            _locationManager = context.GetSystemService(Context.LocationService) as LocationManager;
        }

        /// <summary>
        /// Setting the events to null drops every subscriber at once, which StopListeningGps relies
        /// on.
        /// </summary>
        public void ResetEventListeners()
        {
            OnAccuracyChange = null;
            OnLocationChange = null;
        }

        public void StartListeningGps(Context context)
        {
            _logger.Info(Tag, $"{nameof(StartListeningGps)}()");
            // Subscribers see -1 until the first fix arrives.
            OnAccuracyChange?.Invoke(-1);

            // When GPS is off, no updates are requested at all, so StartListeningGps must be
            // called again after the user turns GPS on.
            if (!CheckForGpsAvailable(context, _showDisableGpsAlert))
                return;

            _locationManager?.RequestLocationUpdates(
                LocationManager.GpsProvider,
                GpsTickTimeListener,
                GpsTickDistanceListener,
                this);
        }

        public bool CheckForGpsAvailable(Context context, bool showDialog)
        {
            // A missing LocationManager counts as available. The check then returns true, and the
            // null-conditional request below does nothing.
            if (_locationManager != null && !_locationManager.IsProviderEnabled(LocationManager.GpsProvider))
            {
                if (showDialog)
                {
                    BuildAlertMessageNoGps(context);
                    _showDisableGpsAlert = false;
                }
                return false;
            }

            return true;
        }

        public void Reset()
        {
            _showDisableGpsAlert = true;
        }

        public LatLng GetCurrentPosition()
        {
            _logger.Info(Tag, $"{nameof(GetCurrentPosition)}()");
            return _currentPosition;
        }

        /// <summary>
        /// Null fixes are ignored. Otherwise the position is stored before the events fire, so a
        /// handler that calls GetCurrentPosition sees the new value.
        /// </summary>
        public virtual void OnLocationChanged(Location location)
        {
            if (location == null)
                return;

            _currentPosition = new LatLng(location.Latitude, location.Longitude);
            OnLocationChange?.Invoke(_currentPosition);
            OnAccuracyChange?.Invoke(location.Accuracy);
        }

        public void OnProviderDisabled(string provider)
        {
            _logger.Info(Tag, $"{nameof(OnProviderDisabled)}() Provider: {provider}");
            // Reset runs before the -1 report, so the next StartListeningGps can show the dialog
            // again.
            Reset();
            GpsUnavailable();
        }

        public void OnProviderEnabled(string provider)
        {
            _logger.Info(Tag, $"{nameof(OnProviderEnabled)}() Provider: {provider}");
            _showDisableGpsAlert = false;
        }

        public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
        {
            if (status == Availability.OutOfService || status == Availability.TemporarilyUnavailable)
            {
                _logger.Info(Tag, $"Gps status: {status}");
                GpsUnavailable();
            }
        }

        public void OnGpsStatusChanged([GeneratedEnum] GpsEvent e)
        {
            if (e != GpsEvent.Stopped)
                return;
            _logger.Info(Tag, "Gps Event Stopped");
            GpsUnavailable();
        }

        public void StopListeningGps()
        {
            _logger.Info(Tag, $"{nameof(StopListeningGps)}()");
            // All events are cleared here, so subscribers must attach again before the next
            // StartListeningGps if they want fixes.
            _locationManager.RemoveUpdates(this);
            ResetEventListeners();
        }

        private void GpsUnavailable()
        {
            OnAccuracyChange?.Invoke(-1);
        }

        private void BuildAlertMessageNoGps(Context context)
        {
            _logger.Info(Tag, $"{nameof(BuildAlertMessageNoGps)}()");
            // The dialog cannot be dismissed with Back or an outside tap. Yes opens the system
            // location settings, and No only closes the dialog.
            var builder = new AlertDialog.Builder(context);
            builder.SetMessage("Your GPS seems to be disabled, do you want to enable it?")
                .SetCancelable(false)
                .SetPositiveButton(Resource.String.yes, (sender, args) => { context.StartActivity(new Intent(Android.Provider.Settings.ActionLocationSourceSettings)); })
                .SetNegativeButton(Resource.String.no,
                    (sender, args) => { });
            builder.Show();
        }
    }
}
