// Stand-in for Google Play services maps (Xamarin.GooglePlayServices.Maps): BitmapDescriptor(+Factory).
// Nothing is drawn: a descriptor only remembers what the icon was made from, so a host can show it.
using Android.Graphics;

namespace Android.Gms.Maps.Model
{
    public sealed class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(int resourceId, Bitmap bitmap)
        {
            ResourceId = resourceId;
            Bitmap = bitmap;
        }

        // Host view: the drawable id or the bitmap it was made from.
        public int ResourceId { get; }

        public Bitmap Bitmap { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor(resourceId, null);

        public static BitmapDescriptor FromBitmap(Bitmap image) => new BitmapDescriptor(0, image);

        public static BitmapDescriptor DefaultMarker() => new BitmapDescriptor(0, null);
    }
}
