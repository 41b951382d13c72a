// Stand-in for Android's Android.Content, Android.Content.PM and Android.Content.Res namespaces, as the app calls them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Locations;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string LocationService = "location";

        // The device's data folder (the device picks it) and the app's package name (from its manifest).
        internal static string DataFolder = Path.Combine(Path.GetTempPath(), "android-" + Guid.NewGuid().ToString("N"));
        internal static string AppPackageName;
        internal static readonly HashSet<string> GrantedPermissions = new HashSet<string>();
        internal static readonly Dictionary<string, SharedPreferences> Preferences = new Dictionary<string, SharedPreferences>();

        public string PackageName => AppPackageName;

        public Resources Resources => Resources.App;

        public PackageManager PackageManager => PackageManager.Instance;

        public Java.IO.File FilesDir => Folder("data", "files");

        public Java.IO.File GetExternalFilesDir(string type) => Folder("external", "files", type ?? "");

        private static Java.IO.File Folder(params string[] parts)
        {
            var path = Path.Combine(DataFolder, Path.Combine(parts));
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            lock (Preferences)
            {
                if (!Preferences.TryGetValue(name ?? "", out var preferences))
                    Preferences[name ?? ""] = preferences = new SharedPreferences(Path.Combine(DataFolder, "shared_prefs", (name ?? "") + ".json"));
                return preferences;
            }
        }

        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case ConnectivityService: return ConnectivityManager.Instance;
                case InputMethodService: return new InputMethodManager();
                case LayoutInflaterService: return new LayoutInflater(this);
                case LocationService: return LocationManager.Instance;
                default: return null;
            }
        }

        public string GetString(int resId) => Resources.GetString(resId);

        public Permission CheckSelfPermission(string permission) =>
            GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;

        public virtual void StartActivity(Intent intent) => Android.Host.Device.Current?.StartActivity(this, intent, -1, null);

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public virtual ComponentName StartService(Intent service)
        {
            Android.Host.Device.Current?.StartService(service);
            // Always null here, unlike Android, which returns the name of the service it started.
            return null;
        }
    }

    public class ContextWrapper : Context { }

    public sealed class ComponentName : Java.Lang.Object { }

    public enum FileCreationMode { Private = 0 }

    [Flags]
    public enum ActivityFlags { ClearTask = 0x8000, NewTask = 0x10000000 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(Context packageContext, Type type) { ComponentType = type; }

        // The activity class an explicit intent starts.
        internal Type ComponentType { get; }

        public string Action { get; set; }

        // The app a service intent is meant for (an intent with neither it nor a class is implicit).
        public string Package { get; private set; }

        public Android.Net.Uri Data { get; private set; }

        public ActivityFlags Flags { get; private set; }

        public Bundle Extras { get; private set; }

        public Intent SetAction(string action) { Action = action; return this; }

        public Intent SetPackage(string packageName) { Package = packageName; return this; }

        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }

        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }

        private Intent Put(string name, object value)
        {
            (Extras ??= new Bundle()).Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, IParcelable value) => Put(name, value);

        public bool HasExtra(string name) => Extras?.ContainsKey(name) == true;

        public string GetStringExtra(string name) => Extras?.GetString(name);

        public IParcelable GetParcelableExtra(string name) => Extras?.Get(name) as IParcelable;
    }

    public class DialogClickEventArgs : EventArgs { }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        ISharedPreferencesEditor Edit();
        void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
        void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        void Apply();
    }

    public interface ISharedPreferencesOnSharedPreferenceChangeListener
    {
        void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key);
    }

    // One preferences file, kept in memory and saved as JSON; listeners hear of each key whose value changed.
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        private readonly string _file;

        internal SharedPreferences(string file)
        {
            _file = file;
            if (!File.Exists(file)) return;
            foreach (var p in System.Text.Json.JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateObject())
                Values[p.Name] = p.Value.ValueKind switch
                {
                    System.Text.Json.JsonValueKind.True => true,
                    System.Text.Json.JsonValueKind.False => false,
                    System.Text.Json.JsonValueKind.Number => p.Value.GetInt32(),
                    _ => (object)p.Value.GetString()
                };
        }
        private readonly List<ISharedPreferencesOnSharedPreferenceChangeListener> _listeners = new List<ISharedPreferencesOnSharedPreferenceChangeListener>();

        private T Get<T>(string key, T defValue)
        {
            // A stored value of another type gives the default here, unlike Android, which throws
            // ClassCastException.
            lock (Values) return Values.TryGetValue(key, out var value) && value is T typed ? typed : defValue;
        }

        public string GetString(string key, string defValue) => Get(key, defValue);
        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
        public int GetInt(string key, int defValue) => Get(key, defValue);

        public ISharedPreferencesEditor Edit() => new Editor(this);

        public void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            lock (_listeners) if (!_listeners.Contains(listener)) _listeners.Add(listener);
        }

        public void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            lock (_listeners) _listeners.Remove(listener);
        }

        private void Store(Dictionary<string, object> changes)
        {
            var changed = new List<string>();
            lock (Values)
            {
                foreach (var change in changes)
                {
                    if (Values.TryGetValue(change.Key, out var old) && Equals(old, change.Value)) continue;
                    // Removing a key that isn't stored still notifies listeners here, unlike
                    // Android, which skips such a key.
                    if (change.Value == null) Values.Remove(change.Key);
                    else Values[change.Key] = change.Value;
                    changed.Add(change.Key);
                }
                Directory.CreateDirectory(Path.GetDirectoryName(_file));
                File.WriteAllText(_file, System.Text.Json.JsonSerializer.Serialize(Values));
            }
            ISharedPreferencesOnSharedPreferenceChangeListener[] listeners;
            lock (_listeners) listeners = _listeners.ToArray();
            // Listeners run on the caller's thread here; Android delivers these callbacks on the
            // main thread.
            foreach (var key in changed)
                foreach (var listener in listeners) listener.OnSharedPreferenceChanged(this, key);
        }

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferences _preferences;
            private readonly Dictionary<string, object> _changes = new Dictionary<string, object>();

            public Editor(SharedPreferences preferences) { _preferences = preferences; }

            public ISharedPreferencesEditor PutString(string key, string value) { _changes[key] = value; return this; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) { _changes[key] = value; return this; }
            public ISharedPreferencesEditor PutInt(string key, int value) { _changes[key] = value; return this; }

            /// <summary>
            /// The file is written before Apply returns here, unlike Android, which writes it in
            /// the background.
            /// </summary>
            public void Apply() => _preferences.Store(_changes);
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    public enum ScreenOrientation { Landscape = 0, Portrait = 1, SensorLandscape = 6 }

    [Flags]
    public enum PackageInfoFlags { MetaData = 0x80, MatchDefaultOnly = 0x10000 }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }

    public class ResolveInfo : Java.Lang.Object { }

    // Answers for the packages the device has installed (the app's own from its manifest).
    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();
        internal readonly Dictionary<string, PackageInfo> Installed = new Dictionary<string, PackageInfo>();

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) =>
            packageName != null && Installed.TryGetValue(packageName, out var info) ? info : throw new NameNotFoundException(packageName);

        /// <summary>
        /// Always empty here, unlike Android, which lists the activities that can handle the
        /// intent.
        /// </summary>
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) => new List<ResolveInfo>();

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }
}

namespace Android.Content.Res
{
    [Flags]
    public enum ScreenLayout { SizeNormal = 2, SizeLarge = 3, SizeXlarge = 4, SizeMask = 15 }

    public class Configuration : Java.Lang.Object
    {
        public ScreenLayout ScreenLayout { get; set; } = ScreenLayout.SizeNormal;
    }

    // The app's resources: strings by id (the device loads them), the screen's metrics and configuration.
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources App = new Resources();
        internal readonly Dictionary<int, string> Strings = new Dictionary<int, string> { { Android.Resource.String.Ok, "OK" } };
        private static readonly Regex FormatSpecifier = new Regex(@"%(?:(\d+)\$)?(?:\.(\d+))?([sdf%n])");

        public Configuration Configuration { get; } = new Configuration();

        /// <summary>
        /// Fixed metrics here (1080×1920 pixels, density 3), unlike Android, which reports the real
        /// display.
        /// </summary>
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Density = 3f, Xdpi = 480, Ydpi = 480 };

        public string GetString(int id) => Strings.TryGetValue(id, out var text) ? text : throw new NotFoundException("String resource ID #0x" + id.ToString("x"));

        // Java's String.format for the specifiers Android strings use: %s, %d, %.Nf, %1$s, %%, %n.
        public string GetString(int id, params object[] formatArgs)
        {
            var next = 0;
            // Specifiers other than these (a width, %x) stay in the text as written here, where
            // Java's formatter would format them.
            return FormatSpecifier.Replace(GetString(id), match =>
            {
                var kind = match.Groups[3].Value;
                if (kind == "%") return "%";
                if (kind == "n") return "\n";
                var arg = formatArgs[match.Groups[1].Success ? int.Parse(match.Groups[1].Value) - 1 : next++];
                if (kind == "f") return Convert.ToDouble(arg, CultureInfo.InvariantCulture).ToString("F" + (match.Groups[2].Success ? match.Groups[2].Value : "6"), CultureInfo.InvariantCulture);
                return kind == "d" ? Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture) : arg?.ToString() ?? "null";
            });
        }

        /// <summary>
        /// Any id gives a drawable here and the theme is ignored, unlike Android, which throws
        /// NotFoundException for an unknown id.
        /// </summary>
        public Drawable GetDrawable(int id, Theme theme) => new BitmapDrawable(id);

        public sealed class Theme : Java.Lang.Object { }

        public class NotFoundException : Java.Lang.Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}
