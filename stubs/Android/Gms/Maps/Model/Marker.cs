// Stand-in for Google Play services maps (Xamarin.GooglePlayServices.Maps): Marker, a marker on a GoogleMap stand-in.
namespace Android.Gms.Maps.Model
{
    public sealed class Marker : Java.Lang.Object
    {
        private readonly GoogleMap _map;

        internal Marker(GoogleMap map, string id, MarkerOptions options)
        {
            _map = map;
            Id = id;
            Position = options.Position;
            Title = options.Title;
            Icon = options.Icon ?? BitmapDescriptorFactory.DefaultMarker();
        }

        public string Id { get; }

        public LatLng Position { get; set; }

        public string Title { get; set; }

        public bool Visible { get; set; } = true;

        // Host view of the icon last set.
        public BitmapDescriptor Icon { get; private set; }

        public void SetIcon(BitmapDescriptor icon)
        {
            Icon = icon ?? BitmapDescriptorFactory.DefaultMarker();
        }

        public void Remove()
        {
            _map.RemoveMarker(this);
        }

        public override string ToString() => $"Marker {Id} {Position} {Title}";
    }
}
