// Stand-in for Google Play services maps (Xamarin.GooglePlayServices.Maps): UiSettings (flags only; nothing is drawn).
namespace Android.Gms.Maps
{
    public sealed class UiSettings : Java.Lang.Object
    {
        public bool CompassEnabled { get; set; } = true;

        public bool ZoomControlsEnabled { get; set; }
    }
}
