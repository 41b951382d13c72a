// Stand-in for Google Play services base (Xamarin.GooglePlayServices.Base): GoogleApiAvailability, ConnectionResult.
// The device's Play services state is a host setting (Status), Success unless the host says otherwise.
using Android.App;
using Android.Content;

namespace Android.Gms.Common
{
    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
        public const int ServiceVersionUpdateRequired = 2;
        public const int ServiceDisabled = 3;
        public const int ServiceInvalid = 9;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        private const string PlayServicesStoreLink = "market://details?id=com.google.android.gms";

        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        // Host setting: what IsGooglePlayServicesAvailable answers.
        public int Status { get; set; } = ConnectionResult.Success;

        public int IsGooglePlayServicesAvailable(Context context) => Status;

        public bool IsUserResolvableError(int errorCode) =>
            errorCode == ConnectionResult.ServiceMissing || errorCode == ConnectionResult.ServiceVersionUpdateRequired
            || errorCode == ConnectionResult.ServiceDisabled || errorCode == ConnectionResult.ServiceInvalid;

        public string GetErrorString(int errorCode)
        {
            switch (errorCode)
            {
                case ConnectionResult.Success: return "SUCCESS";
                case ConnectionResult.ServiceMissing: return "SERVICE_MISSING";
                case ConnectionResult.ServiceVersionUpdateRequired: return "SERVICE_VERSION_UPDATE_REQUIRED";
                case ConnectionResult.ServiceDisabled: return "SERVICE_DISABLED";
                case ConnectionResult.ServiceInvalid: return "SERVICE_INVALID";
                default: return "UNKNOWN_ERROR_CODE(" + errorCode + ")";
            }
        }

        // Opens Play services' store page, as the real resolution does for a missing or outdated install.
        public PendingIntent GetErrorResolutionPendingIntent(Context context, int errorCode, int requestCode)
        {
            if (!IsUserResolvableError(errorCode)) return null;
            var intent = new Intent(Intent.ActionView);
            intent.SetData(Android.Net.Uri.Parse(PlayServicesStoreLink));
            return PendingIntent.GetActivity(context, requestCode, intent, 0);
        }
    }
}
