/*
 * Passes each of the four IPmsLog levels straight to the matching Android Log call, keeping the
 * caller's tag and message unchanged; SpeedLimitApp creates one and exposes it as PmsLog.
 */
using Android.Util;
using Compass.SpeedLimit.Core.Interfaces;

namespace Compass.SpeedLimit.Droid.Utilities
{
    /// <summary>
    /// The core's log written to the Android log
    /// </summary>
    public class AndroidPmsLog : IPmsLog
    {
        public void Error(string tag, string message)
        {
            Log.Error(tag, message);
        }

        public void Warn(string tag, string message)
        {
            Log.Warn(tag, message);
        }

        public void Info(string tag, string message)
        {
            Log.Info(tag, message);
        }

        public void Debug(string tag, string message)
        {
            Log.Debug(tag, message);
        }
    }
}
