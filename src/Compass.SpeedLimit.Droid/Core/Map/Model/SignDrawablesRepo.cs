/*
 * Maps speed-limit text to a sign drawable resource id, falling back to a default sign for null,
 * empty or unknown values. The table is built once, in the static constructor, and lookups are
 * exact string matches.
 */
using System.Collections.Generic;

namespace Compass.SpeedLimit.Droid.Core.Map.Model
{
    public static class SignDrawablesRepo
    {
        public static IDictionary<string, int> SignDrawables;

        static SignDrawablesRepo()

        {
            // Keys must match exactly, so "30" is found but " 30" or "30.0" fall back to the
            // default. The keys "31" and "81" reuse the 30 and 80 images.
            SignDrawables = new Dictionary<string, int>
            {
                {"20", Resource.Drawable.sign_20},
                {"25", Resource.Drawable.sign_25},
                {"30", Resource.Drawable.sign_30},
                {"31", Resource.Drawable.sign_30},
                {"35", Resource.Drawable.sign_35},
                {"40", Resource.Drawable.sign_40},
                {"45", Resource.Drawable.sign_45},
                {"50", Resource.Drawable.sign_50},
                {"55", Resource.Drawable.sign_55},
                {"60", Resource.Drawable.sign_60},
                {"65", Resource.Drawable.sign_65},
                {"75", Resource.Drawable.sign_75},
                {"80", Resource.Drawable.sign_80},
                {"81", Resource.Drawable.sign_80},
                {"100", Resource.Drawable.sign_100},
                {"120", Resource.Drawable.sign_120},
            };
        }

        public static int GetDefaultSignDrawable()
        {
            return Resource.Drawable.sign_default;
        }

        /// <summary>
        /// Example: "45" returns sign_45, while "70", which has no entry, returns sign_default.
        /// </summary>
        public static int GetSignDrawable(string speed)
        {
            if (string.IsNullOrEmpty(speed) || !SignDrawables.ContainsKey(speed))
                return GetDefaultSignDrawable();
            return SignDrawables[speed];
        }
    }
}
