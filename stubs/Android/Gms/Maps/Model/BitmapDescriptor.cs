// Stand-in for Google Play services maps (Xamarin.GooglePlayServices.Maps): BitmapDescriptor(+Factory).
// Nothing is drawn: a descriptor only remembers what the icon was made from, so a host can show it.
using Android.Graphics;

namespace Android.Gms.Maps.Model
{
    public sealed class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(int resourceId, Bitmap bitmap, float? hue)
        {
            ResourceId = resourceId;
            Bitmap = bitmap;
            Hue = hue;
        }

        // Host view: the drawable id, the bitmap, or the default marker's hue it was made from.
        public int ResourceId { get; }

        public Bitmap Bitmap { get; }

        public float? Hue { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public const float HueRed = 0f;

        public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor(resourceId, null, null);

        public static BitmapDescriptor FromBitmap(Bitmap image) => new BitmapDescriptor(0, image, null);

        public static BitmapDescriptor DefaultMarker() => new BitmapDescriptor(0, null, HueRed);
    }
}
