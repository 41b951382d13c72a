using Android.Widget;
using Compass.SpeedLimit.Droid.Core.Base.Adapters;

namespace Compass.SpeedLimit.Droid.Utilities
{
    public static class DroidExtensionMethods
    {
        /// <summary>
        /// Density independent pixels to pixels
        /// </summary>
        public static int ToPx(this int dp, float density)
        {
            // Adding 0.5 rounds to the nearest pixel for non-negative dp. For example, 5 dp at
            // density 1.5 gives 7.5 + 0.5, which is 8 px.
            return (int)(dp * density + 0.5f);
        }

        /// <summary>
        /// The HintBaseAdapter set on the spinner
        /// </summary>
        public static HintBaseAdapter<T> GetAdapter<T>(this Spinner spinner)
        {
            // This is null when the spinner has no adapter or the adapter is not a HintBaseAdapter
            // of T.
            return spinner.Adapter as HintBaseAdapter<T>;
        }
    }
}
