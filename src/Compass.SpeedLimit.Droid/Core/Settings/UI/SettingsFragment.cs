/*
 * Shows the preference screen and keeps it in step with the app's current preference file.
 * OnCreate points the PreferenceManager at that file and seeds a default pictures folder when none
 * is stored. It also loads three checkbox states through PreferencesUtils and registers the
 * fragment for change callbacks. OnDestroy copies those checkbox states and the folder path back
 * through PreferencesUtils, then unregisters. A click on the folder preference makes sure the
 * directory exists and passes the path to the host activity, which OnAttach requires to implement
 * IFilePicker. Change callbacks refresh the folder summary and send analytics events for the
 * upload settings.
 */
using Android.OS;
using Android.Content;
using AndroidX.Preference;
using System;
using Android.App;
using Android.Widget;
using System.Collections.Generic;
using File = Java.IO.File;
using Environment = Android.OS.Environment;
using Compass.SpeedLimit.Core.Interfaces;
using Compass.SpeedLimit.Droid.Utilities;

namespace Compass.SpeedLimit.Droid.Core.Settings.UI
{
    public class SettingsFragment : PreferenceFragmentCompat,
        ISharedPreferencesOnSharedPreferenceChangeListener
    {
        private const string FragmentTag = "SettingsFragment";
        private IPmsLog _logger;
        /// <summary>
        /// Set in OnAttach to the host activity; folder clicks are forwarded to it.
        /// </summary>
        private IFilePicker _filePicker;
        public override void OnCreate(Bundle savedInstanceState)
        {
            // The base OnCreate calls OnCreatePreferences, so the preferences below exist before
            // FindPreference is used.
            base.OnCreate(savedInstanceState);

            // OnAttach runs before OnCreate and has usually set the logger already; this keeps
            // that instance.
            _logger = _logger ?? SpeedLimitApp.Current.PmsLog;

            _logger.Info(FragmentTag, "OnCreate()");

            // Set before the read below, so that PreferenceManager.SharedPreferences resolves to
            // the app's current preference file.
            PreferenceManager.SharedPreferencesName = SpeedLimitApp.Current.CurrentPreferenceFileName;
            var picturesFolderPreference = (Preference)FindPreference("pref_pictures_folder");
            var picturesFolderPath = PreferenceManager.SharedPreferences.GetString("pref_pictures_folder", "");
            // The listener is registered on the same named file that SettingsActivity writes the
            // chosen folder to, and OnDestroy unregisters it.
            Activity.GetSharedPreferences(SpeedLimitApp.Current.CurrentPreferenceFileName, FileCreationMode.Private).RegisterOnSharedPreferenceChangeListener(this);

            // When no path is stored, a default folder under the app's external pictures directory
            // is written and the summary is not set here; otherwise the stored path is shown as
            // the summary.
            if (string.IsNullOrEmpty(picturesFolderPath))
            {
                var DefaultRootFolder = new File(Context.GetExternalFilesDir(Environment.DirectoryPictures), "SpeedLimitSignsAppPictures");
                var editor = picturesFolderPreference.SharedPreferences.Edit();
                editor.PutString("pref_pictures_folder", DefaultRootFolder.Path);
                editor.Apply();
            }
            else
            {
                picturesFolderPreference.Summary = picturesFolderPath;
            }

            var autoUploadPref = (CheckBoxPreference)FindPreference("pref_auto_upload");
            var uploadOnlyWifiPref = (CheckBoxPreference)FindPreference("pref_upload_only_wifi");
            var clusteringPref = (CheckBoxPreference)FindPreference("pref_clustering");

            // These are the values used when nothing is stored: auto upload on, Wi-Fi-only upload
            // off, clustering on.
            autoUploadPref.Checked = PreferencesUtils.GetBoolean("pref_auto_upload", true);
            uploadOnlyWifiPref.Checked = PreferencesUtils.GetBoolean("pref_upload_only_wifi", false);
            clusteringPref.Checked = PreferencesUtils.GetBoolean("pref_clustering", true);

            picturesFolderPreference.PreferenceClick += (sender, args) =>
            {
                // The path is read again at click time, so a folder chosen after OnCreate is the
                // one that gets used.
                picturesFolderPath = PreferenceManager.SharedPreferences.GetString("pref_pictures_folder", "");
                // The directory is created if it is missing, so the picker opens on a folder that
                // exists.
                if (!System.IO.Directory.Exists(picturesFolderPath))
                {
                    System.IO.Directory.CreateDirectory(picturesFolderPath);
                }

                _filePicker.PictureFolderClicked(picturesFolderPath);
            };
        }

        public override void OnDestroy()
        {
            // Mirrors the load in OnCreate: the current checkbox states and folder path are saved
            // through PreferencesUtils before the fragment goes away.
            var autoUploadPref = (CheckBoxPreference)FindPreference("pref_auto_upload");
            var uploadOnlyWifiPref = (CheckBoxPreference)FindPreference("pref_upload_only_wifi");
            var clusteringPref = (CheckBoxPreference)FindPreference("pref_clustering");
            var picturesFolderPath = PreferenceManager.SharedPreferences.GetString("pref_pictures_folder", "");

            PreferencesUtils.PutBoolean("pref_auto_upload", autoUploadPref.Checked);
            PreferencesUtils.PutBoolean("pref_upload_only_wifi", uploadOnlyWifiPref.Checked);
            PreferencesUtils.PutBoolean("pref_clustering", clusteringPref.Checked);
            PreferencesUtils.PutString("pref_pictures_folder", picturesFolderPath);
            // Unregisters from the same file it registered on, so no callbacks reach the fragment
            // after it is destroyed.
            Activity.GetSharedPreferences(SpeedLimitApp.Current.CurrentPreferenceFileName, FileCreationMode.Private).UnregisterOnSharedPreferenceChangeListener(this);

            base.OnDestroy();
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

            _logger = _logger ?? SpeedLimitApp.Current.PmsLog;

            _logger.Info(FragmentTag, "OnAttach()");

            try
            {
                // The host activity becomes the target for folder clicks, and a failed cast is
                // logged and rethrown as a ClassCastException.
                _filePicker = (IFilePicker)Activity;
            }
            catch (Java.Lang.ClassCastException)
            {
                _logger.Error(FragmentTag, "ClassCastException at OnAttach(). Activity must implement IFilePicker interface.");
                throw new Java.Lang.ClassCastException(Activity + " must implement IFilePicker interface");
            }
        }

        /// <summary>
        /// Called for every key changed in the registered file; only the pictures folder, auto
        /// upload and Wi-Fi-only keys are acted on, and other keys are ignored.
        /// </summary>
        public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
        {
            _logger.Info(FragmentTag, "OnSharedPreferenceChanged() key: " + key);
            if (key == "pref_pictures_folder")
            {
                var picturesFolderPref = FindPreference(key);
                // The folder preference's summary shows the newly stored path, or an empty string
                // if it is missing.
                picturesFolderPref.Summary = sharedPreferences.GetString(key, "");
            }

            if (key == "pref_auto_upload")
            {
                var eventName = "Setting Auto Sync";
                var data = new Dictionary<string, string>()
                    {
                        { SpeedLimitUtilities.GetInsightsTrackKey(), $"Auto Sync change to: {sharedPreferences.GetBoolean(key, true)}" },
                    };
                // Each upload setting change is sent as an analytics event; the new value is
                // placed in its text under the insights track key.
                LogPreferenceUpdates(eventName, data);
            }

            if (key == "pref_upload_only_wifi")
            {
                var eventName = "Setting Upload on Wifi";
                var data = new Dictionary<string, string>()
                    {
                        { SpeedLimitUtilities.GetInsightsTrackKey(), $"Upload on WiFi change to: {sharedPreferences.GetBoolean(key, true)}" },
                    };
                LogPreferenceUpdates(eventName, data);
            }
        }

        /// <summary>
        /// The one place where preference changes are sent to analytics.
        /// </summary>
        private void LogPreferenceUpdates(string eventName, Dictionary<string, string> data)
        {
            AppCenterEventUtil.AddEvent(eventName, data);
        }

        public override void OnCreatePreferences(Bundle savedInstanceState, string rootKey)
        {
            // Builds the preference list from the preferences XML resource under the given root
            // key.
            SetPreferencesFromResource(Resource.Xml.preferences, rootKey);
        }

        /// <summary>
        /// The contract the host activity must meet; SettingsActivity implements it by opening the
        /// folder picker.
        /// </summary>
        public interface IFilePicker
        {
            void PictureFolderClicked(string picturesFolderPath);
        }
    }
}
