// Stand-in for what the phone's sensors and OS deliver while a sign is captured (the host side of the Android stand-in):
// GPS fixes to the LocationManager's listeners (the map's location source among them), a drag of the map through the
// views over it, the camera's next photo and the gallery's next pick (files the host names), and taps on one of
// several views sharing an id (the rows of an image list).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Locations;
using Android.Views;
using Android.Widget;
using Xamarin.Essentials;

namespace Android.Host
{
    public sealed partial class Device
    {
        private string _nextPhoto, _nextPick;

        // A GPS fix: every listener registered with the LocationManager gets it on the UI thread.
        public void Gps(double latitude, double longitude, float accuracy = 5)
        {
            if (!LocationManager.Instance.GpsEnabled) throw new InvalidOperationException("GPS is off");
            Act(() =>
            {
                foreach (var listener in LocationListeners())
                    listener.OnLocationChanged(new Location(LocationManager.GpsProvider) { Latitude = latitude, Longitude = longitude, Accuracy = accuracy });
            });
        }

        private static ILocationListener[] LocationListeners()
        {
            lock (LocationManager.Instance.Listeners) return LocationManager.Instance.Listeners.ToArray();
        }

        // A finger drags the map until the camera's target is the point (and pinches to the zoom): the touch goes down
        // and up through the views over the map (the app's TouchableWrapper sees it), the camera moves in between.
        public void MoveMap(double latitude, double longitude, float? zoom = null) => Act(() =>
        {
            var fragment = Top == null ? null : Fragments(Top).OfType<SupportMapFragment>().FirstOrDefault(f => f.State > 0)
                ?? throw new InvalidOperationException("no map on the screen");
            var path = PathTo(Top.ContentView, fragment.Id) ?? throw new InvalidOperationException("the map is not visible");
            foreach (var view in path) view.DispatchTouchEvent(new MotionEvent(MotionEventActions.Down));
            var target = new LatLng(latitude, longitude);
            fragment.Map.MoveCamera(zoom.HasValue ? CameraUpdateFactory.NewLatLngZoom(target, zoom.Value) : CameraUpdateFactory.NewLatLng(target));
            foreach (var view in path) view.DispatchTouchEvent(new MotionEvent(MotionEventActions.Up));
        });

        // The visible views from the root down to the one with the id, or null.
        private static List<View> PathTo(View view, int id)
        {
            if (view == null || view.Visibility != ViewStates.Visible) return null;
            if (view.Id == id) return new List<View> { view };
            if (view is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                    if (PathTo(group.GetChildAt(i), id) is List<View> path)
                    {
                        path.Insert(0, view);
                        return path;
                    }
            return null;
        }

        // The photo the camera takes next (a file); without one the camera is cancelled.
        public void Photo(string path) => _nextPhoto = System.IO.File.Exists(path) ? path : throw new ArgumentException($"no file '{path}'");

        // The picture the gallery picks next (a file); without one the pick is cancelled.
        public void Pick(string path) => _nextPick = System.IO.File.Exists(path) ? path : throw new ArgumentException($"no file '{path}'");

        internal FileResult TakeMedia(bool camera)
        {
            var path = camera ? _nextPhoto : _nextPick;
            if (camera) _nextPhoto = null;
            else _nextPick = null;
            Event($"{(camera ? "camera" : "gallery")}: {path ?? "cancelled"}");
            return path == null ? null : new FileResult(path);
        }

        // Taps the index-th visible view with that id (on the open dialog, else on the top activity).
        public void Tap(string idName, int index)
        {
            var view = Ui(() => Visible(TopDialog is AlertDialog dialog && dialog.View != null ? dialog.View : Top?.ContentView, Inflater.IdOf(idName))
                .ElementAtOrDefault(index)) ?? throw new InvalidOperationException($"no visible view '{idName}' #{index}");
            Click(view, $"{idName} #{index}");
        }
    }
}
