// Stand-in for Android's Android.OS, Android.Util, Android.Net and Android.Provider namespaces and the platform's
// own Android.Resource ids and Android.Manifest permission names, as the app calls them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;

namespace Android
{
    public static class Resource
    {
        public static class Id
        {
            public const int Content = 16908290, Home = 16908332, List = 16908298, Text1 = 16908308;
        }

        public static class Layout
        {
            public const int SimpleListItem1 = 17367043, SimpleSpinnerDropDownItem = 17367049;
        }

        public static class Drawable
        {
            public const int IcDelete = 17301564, IcDialogAlert = 17301543, IcMenuCloseClearCancel = 17301560,
                IcMenuHelp = 17301568, IcMenuInfoDetails = 17301569;
        }

        public static class String
        {
            public const int Ok = 17039370;
        }
    }

    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string Camera = "android.permission.CAMERA";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        internal void Put(string key, object value) => _values[key] = value;

        internal object Get(string key) => _values.TryGetValue(key, out var value) ? value : null;

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        public bool GetBoolean(string key) => Get(key) is bool value && value;

        public int GetInt(string key) => Get(key) is int value ? value : 0;

        public string GetString(string key) => Get(key) as string;
    }

    public interface IBinder { }

    public interface IParcelable { }

    public enum BuildVersionCodes { JellyBean = 16, Lollipop = 21, Tiramisu = 33 }

    // What the stand-in device reports about itself.
    public static class Build
    {
        /// <summary>
        /// Fixed values in this stub, while Android reports the actual device's manufacturer, model
        /// and OS version.
        /// </summary>
        public static string Manufacturer => "Stand-in";
        public static string Model => "Android Device";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
            public static string Release => "13";
        }
    }

    public static class Environment
    {
        public static string DirectoryPictures => "Pictures";
    }

    public class Handler : Java.Lang.Object
    {
        // The UI thread's context, set by the device; without one, posted work runs where it is posted.
        internal static SynchronizationContext UiContext;

        internal static void Post(Action action)
        {
            var ui = UiContext;
            if (ui == null) action();
            else ui.Post(_ => action(), null);
        }

        internal static void RunOnUiThread(Action action)
        {
            if (UiContext == null || SynchronizationContext.Current == UiContext) action();
            else Post(action);
        }

        /// <summary>
        /// Android queues the action on this handler's looper and returns false if that looper is
        /// quitting; here a delay task's continuation passes it to the UI context, or runs it on
        /// the continuation's own thread when none is set, and the result is always true.
        /// </summary>
        public bool PostDelayed(Action action, long delayMillis)
        {
            Task.Delay(TimeSpan.FromMilliseconds(delayMillis)).ContinueWith(_ => Post(action));
            return true;
        }
    }

    public sealed class StrictMode : Java.Lang.Object
    {
        /// <summary>
        /// Does nothing in this stub, whereas Android applies the given policy to the whole
        /// process.
        /// </summary>
        public static void SetVmPolicy(VmPolicy policy) { }

        public sealed class VmPolicy : Java.Lang.Object
        {
            public sealed class Builder : Java.Lang.Object
            {
                public VmPolicy Build() => new VmPolicy();
            }
        }
    }
}

namespace Android.Util
{
    // Logcat: lines go to Output when the device sets one.
    public static class Log
    {
        internal static TextWriter Output;

        private static int Write(string level, string tag, string message)
        {
            var output = Output;
            if (output == null) return 0;
            lock (output) output.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {level}/{tag}: {message}");
            return message?.Length ?? 0;
        }

        public static int Verbose(string tag, string format, params object[] args) => Write("V", tag, string.Format(format, args));
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
        public float Xdpi { get; set; }
        public float Ydpi { get; set; }

        internal void SetTo(DisplayMetrics other)
        {
            WidthPixels = other.WidthPixels;
            HeightPixels = other.HeightPixels;
            Density = other.Density;
            Xdpi = other.Xdpi;
            Ydpi = other.Ydpi;
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        private readonly string _uri;

        private Uri(string uri) { _uri = uri; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.Path);

        public override string ToString() => _uri;
    }

    public enum ConnectivityType { Mobile = 0, Wifi = 1 }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(ConnectivityType type) { Type = type; }

        /// <summary>
        /// Always true in this stub, unlike Android, where it reflects whether the network is
        /// currently connected.
        /// </summary>
        public bool IsConnected => true;

        public ConnectivityType Type { get; }
    }

    // The device's network: Wi-Fi until the device says otherwise (null = no network).
    public class ConnectivityManager : Java.Lang.Object
    {
        internal static readonly ConnectivityManager Instance = new ConnectivityManager();

        internal NetworkInfo Active = new NetworkInfo(ConnectivityType.Wifi);

        public NetworkInfo ActiveNetworkInfo => Active;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }

    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";
    }
}
