// Stand-in for Google Play services maps (Xamarin.GooglePlayServices.Maps): SupportMapFragment.
// It owns one GoogleMap stand-in and hands it over on the UI thread, as the real fragment does once the map is ready.
using System.Threading;

namespace Android.Gms.Maps
{
    public class SupportMapFragment : AndroidX.Fragment.App.Fragment
    {
        // Host view: this fragment's map.
        public GoogleMap Map { get; } = new GoogleMap();

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            var uiThread = SynchronizationContext.Current;
            if (uiThread == null)
            {
                callback.OnMapReady(Map);
                return;
            }
            uiThread.Post(_ => callback.OnMapReady(Map), null);
        }
    }
}
