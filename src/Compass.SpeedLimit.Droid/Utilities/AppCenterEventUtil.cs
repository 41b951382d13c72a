/*
 * Sends a named event, with optional string properties, to App Center Analytics.
 */
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;

namespace Compass.SpeedLimit.Droid.Utilities
{
    public static class AppCenterEventUtil
    {
        public static void AddEvent(string eventName, IDictionary<string, string> data = null)
        {
            Analytics.TrackEvent(eventName, data);
        }
    }
}
