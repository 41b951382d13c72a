using Android.App;
using Android.Content;

namespace Compass.SpeedLimit.Droid.CustomLayout
{
    /// <summary>
    /// The progress dialog shown while synchronising; it stays until the sync ends
    /// </summary>
    public class CustomProgressBar : ProgressDialog
    {
        public CustomProgressBar(Context context) : base(context)
        {
            // Back presses and outside taps cannot dismiss it.
            SetCancelable(false);
        }
    }
}
