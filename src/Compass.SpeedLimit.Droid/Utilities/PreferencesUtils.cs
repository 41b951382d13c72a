/*
 * Reads and writes typed values in the one preferences file that SpeedLimitApp names. Every call
 * fetches the file again through SpeedLimitApp.Current, so it needs the app's OnCreate to have run
 * first.
 */
using Android.Content;

namespace Compass.SpeedLimit.Droid.Utilities
{
    /// <summary>
    /// Reads and writes the app's preferences file (SpeedLimitApp.CurrentPreferenceFileName)
    /// </summary>
    public static class PreferencesUtils
    {
        /// <summary>
        /// Looked up on each access, not cached; before OnCreate sets Current this throws
        /// NullReferenceException.
        /// </summary>
        private static ISharedPreferences Preferences =>
            SpeedLimitApp.Current.GetSharedPreferences(SpeedLimitApp.Current.CurrentPreferenceFileName, FileCreationMode.Private);

        public static bool GetBoolean(string key, bool defaultValue)
        {
            return Preferences.GetBoolean(key, defaultValue);
        }

        public static string GetString(string key, string defaultValue)
        {
            return Preferences.GetString(key, defaultValue);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Preferences.GetInt(key, defaultValue);
        }

        public static void PutBoolean(string key, bool value)
        {
            // Each Put opens its own editor and applies it, so several values are written as
            // separate changes, each hearing its own listeners.
            Preferences.Edit().PutBoolean(key, value).Apply();
        }

        public static void PutString(string key, string value)
        {
            Preferences.Edit().PutString(key, value).Apply();
        }

        public static void PutInt(string key, int value)
        {
            Preferences.Edit().PutInt(key, value).Apply();
        }
    }
}
