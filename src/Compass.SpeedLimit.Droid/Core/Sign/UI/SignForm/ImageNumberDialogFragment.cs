/*
 * Builds a single OK warning saying the maximum number of images is reached. It uses the AppCompat
 * alert builder, so the handler casts the sender to the AppCompat AlertDialog before dismissing
 * it.
 */
using Android.App;
using Android.OS;

using AndroidX.Fragment.App;

namespace Compass.SpeedLimit.Droid.Core.Sign.UI.SignForm
{
    public class ImageNumberDialogFragment : AndroidX.Fragment.App.DialogFragment
    {

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            AndroidX.AppCompat.App.AlertDialog.Builder alert = new AndroidX.AppCompat.App.AlertDialog.Builder(Activity);
            alert.SetIcon(Android.Resource.Drawable.IcDialogAlert);
            alert.SetTitle("Warning");
            alert.SetMessage("The maximum number of images has been reached.");
            alert.SetPositiveButton("OK", (sender, args) =>
            {
                ((AndroidX.AppCompat.App.AlertDialog)sender).Dismiss();
            });
            return alert.Create();
        }
    }
}
