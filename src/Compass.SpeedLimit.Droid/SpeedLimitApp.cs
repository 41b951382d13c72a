/*
 * Opens the app's SQLite database and GPS listener when Android creates the process, and holds
 * them as app-wide state reached through the static Current. Services is built lazily from that
 * connection, a fresh PmsCryptographyServices, the log and FileTools, and is cached until
 * SetCounty switches the county and builds a new one. OnCreate must run before Services is first
 * read, because CreateServices passes whatever _connection holds at that moment.
 */
using System;
using System.IO;
using Android.App;
using Android.Runtime;
using Compass.SpeedLimit.Core;
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Core.Interfaces;
using Compass.SpeedLimit.Core.Services;
using Compass.SpeedLimit.Droid.Core.Map.Extra;
using Compass.SpeedLimit.Droid.Utilities;
using SQLite;

namespace Compass.SpeedLimit.Droid
{
    [Application(Label = "Speed Limit Signs", Icon = "@drawable/image_sign_logo")]
    public class SpeedLimitApp : Application
    {
        private const string Tag = nameof(SpeedLimitApp);

        // One preferences file for the app: what one screen writes, the others read.
        private const string PreferencesFileName = "speed_limit_preferences";

        /// <summary>
        /// Opened once in OnCreate; a services object built before then would get null and stay
        /// cached.
        /// </summary>
        private SQLiteConnection _connection;
        /// <summary>
        /// Filled on first read of Services and replaced by SetCounty; a reference a caller kept
        /// from before SetCounty still points to the old object.
        /// </summary>
        private ISpeedLimitServices _services;

        /// <summary>
        /// Xamarin.Android needs this constructor to create the managed object for the Java
        /// application instance.
        /// </summary>
        public SpeedLimitApp(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Null until OnCreate runs; PreferencesUtils reads the app through it.
        /// </summary>
        public static SpeedLimitApp Current { get; private set; }

        public IPmsLog PmsLog { get; } = new AndroidPmsLog();

        /// <summary>
        /// The services of the selected county (AppConfig.SelectedCounty) over the app's database
        /// </summary>
        public ISpeedLimitServices Services => _services ?? (_services = CreateServices());

        public User CurrentUser { get; set; }

        public SpeedLimitGps SpeedLimitGpsListener { get; private set; }

        public string GeneralPreferencesFileName => PreferencesFileName;

        /// <summary>
        /// Returns the same file as GeneralPreferencesFileName, so both names read and write one
        /// set of preferences.
        /// </summary>
        public string CurrentPreferenceFileName => PreferencesFileName;

        public override void OnCreate()
        {
            base.OnCreate();
            // Set before the database and GPS listener are created, so code they start can already
            // reach the app.
            Current = this;
            PmsLog.Info(Tag, "OnCreate()");

            // The database file sits in the app's internal files folder under AppConfig.DBName.
            _connection = new SQLiteConnection(Path.Combine(FilesDir.Path, AppConfig.DBName));
            SpeedLimitGpsListener = new SpeedLimitGps(this, PmsLog);
        }

        /// <summary>
        /// Selects the county by its label and points the services at its PMS
        /// </summary>
        public void SetCounty(string countyLabel)
        {
            PmsLog.Info(Tag, "SetCounty() County: " + countyLabel);
            AppConfig.SelectedCounty = AppConfig.Counties[countyLabel];
            // Rebuilt here rather than cleared, so the next read of Services returns an object
            // created after the county changed.
            _services = CreateServices();
        }

        private ISpeedLimitServices CreateServices()
        {
            // Each PmsCryptographyServices shares one static key, so credentials encrypted through
            // an old services object still decrypt through a new one.
            return new SpeedLimitServices(_connection, new PmsCryptographyServices(this), PmsLog, new FileTools());
        }
    }
}
