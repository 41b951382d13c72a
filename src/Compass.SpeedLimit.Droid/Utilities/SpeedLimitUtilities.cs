using Compass.SpeedLimit.Core;

namespace Compass.SpeedLimit.Droid.Utilities
{
    public static class SpeedLimitUtilities
    {
        /// <summary>
        /// The key of the tracked messages: the app and its county
        /// </summary>
        public static string GetInsightsTrackKey()
        {
            // A null county leaves only the app code followed by a space.
            return AppConfig.AppCode + " " + AppConfig.SelectedCounty;
        }
    }
}
