// Stand-in for the phone's map screen (the host side of the Android stand-in): what a person does on the top activity's
// Google map stand-in (tap a marker or the map, press the my-location button, zoom) and what the screen shows of it
// (drags are in Capture.cs).
using System;
using System.Buffers.Binary;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Widget;

namespace Android.Host
{
    public sealed partial class Device
    {
        // The map of the top activity's SupportMapFragment, or null.
        public GoogleMap Map => Ui(TopMap);

        private GoogleMap TopMap() =>
            Top == null ? null : Fragments(Top).OfType<SupportMapFragment>().FirstOrDefault(f => f.State > 0)?.Map;

        private GoogleMap NeedMap() => TopMap() ?? throw new InvalidOperationException("no map on the screen");

        // Taps a marker by its id ("m3") or its index in the screen's marker list.
        public void TapMarker(string marker) => Act(() =>
        {
            var map = NeedMap();
            var visible = map.Markers.Where(m => m.Visible).ToList();
            var found = visible.FirstOrDefault(m => m.Id == marker)
                ?? (int.TryParse(marker, out var i) && i >= 0 && i < visible.Count ? visible[i] : null);
            if (found == null) throw new InvalidOperationException($"no marker '{marker}'");
            map.TapMarker(found);
        });

        // A tap on the map away from its markers.
        public void ClickMap() => Act(() => NeedMap().TapMap());

        // A press of the map's my-location button.
        public void PressMyLocation() => Act(() =>
        {
            if (!NeedMap().PressMyLocationButton()) throw new InvalidOperationException("no my-location button on the map");
        });

        // The map's zoom controls: the camera zooms to the level around its centre.
        public void Zoom(float zoom) => Act(() =>
        {
            var map = NeedMap();
            map.MoveCamera(CameraUpdateFactory.ZoomBy(zoom - map.CameraPosition.Zoom));
        });

        // The screen's lines for the map: its type and camera, then its visible markers (index, id, position, icon, title).
        internal void DumpMap(StringBuilder text)
        {
            var map = TopMap();
            if (map == null) return;
            var camera = map.CameraPosition;
            var types = new[] { "none", "normal", "satellite", "terrain", "hybrid" };
            text.AppendLine(string.Format(CultureInfo.InvariantCulture, "  map {0}: camera ({1:0.#####}, {2:0.#####}) zoom {3:0.##}, {4} markers",
                types[map.MapType], camera.Target.Latitude, camera.Target.Longitude, camera.Zoom, map.Markers.Count(m => m.Visible)));
            var visible = map.Markers.Where(m => m.Visible).ToList();
            for (var i = 0; i < visible.Count; i++)
            {
                var m = visible[i];
                text.AppendLine(string.Format(CultureInfo.InvariantCulture, "    #{0} {1} ({2:0.#####}, {3:0.#####}) {4} \"{5}\"",
                    i, m.Id, m.Position.Latitude, m.Position.Longitude, Icon(m.Icon), m.Title));
            }
        }

        private static string Icon(BitmapDescriptor icon)
        {
            if (icon.Bitmap != null) return icon.Bitmap.Drawn.Count > 0 ? string.Join("+", icon.Bitmap.Drawn.Select(DrawableName)) : "bitmap";
            return icon.ResourceId != 0 ? DrawableName(icon.ResourceId) : "default";
        }

        // ": bitmap WxH from <file name | N bytes>" or ": <drawable>" for what an image view shows; "" when empty.
        internal static string ImageText(ImageView view)
        {
            if (view.Bitmap != null)
                return ": bitmap" + (view.Bitmap.Width > 0 ? $" {view.Bitmap.Width}x{view.Bitmap.Height}" : "")
                    + (view.Bitmap.Source != null ? " from " + Path.GetFileName(view.Bitmap.Source) : "");
            return view.ResourceId != 0 ? ": " + DrawableName(view.ResourceId) : "";
        }

        // The app's drawable name of a resource id.
        private static string DrawableName(int id) => Inflater.NameOf("Drawable", id) ?? $"0x{id:x}";

        // The size of a drawable resource: its PNG's header in the app's Resources folder (-1 when there is none).
        internal static Graphics.Point DrawableSize(int id)
        {
            var name = Inflater.NameOf("Drawable", id);
            var file = name == null ? null : Path.Combine(Path.GetDirectoryName(Current.App.Location), "Resources", "drawable", name + ".png");
            if (file == null || !File.Exists(file)) return new Graphics.Point(-1, -1);
            var head = new byte[24];
            using (var stream = File.OpenRead(file)) stream.ReadExactly(head);
            return new Graphics.Point(BinaryPrimitives.ReadInt32BigEndian(head.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(head.AsSpan(20)));
        }
    }
}
